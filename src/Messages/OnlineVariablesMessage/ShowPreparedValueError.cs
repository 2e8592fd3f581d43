/*
 * A message about a prepared-value error that can only be built through its factories, because the
 * constructor is private. WithError carries the given text, and AsFixed carries string.Empty, so
 * ErrorMessage is never null when it comes from AsFixed.
 */
namespace StEditor.Application.Messages.OnlineVariablesMessage
{
    /// <summary>
    /// Carries the text of an error about a prepared value so it can be shown.
    /// </summary>
    public sealed class ShowPreparedValueError
    {
        public string ErrorMessage { get; }

        private ShowPreparedValueError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
        public static ShowPreparedValueError WithError(string errorMessage)
        {
            return new ShowPreparedValueError(errorMessage);
        }

        public static ShowPreparedValueError AsFixed()
        {
            return new ShowPreparedValueError(string.Empty);
        }
    }
}
