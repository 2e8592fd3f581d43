/*
 * An error notice made of a message and an optional title, created only through its two factory
 * methods.
 */
namespace StEditor.Application.Messages
{
    public sealed class Error
    {
        public string Message { get; }
        public string Title { get; }

        private Error(string message, string title = null)
        {
            Message = message;
            Title = title;
        }

        /// <summary>
        /// Gives an empty message with a null title.
        /// </summary>
        public static Error AsEmpty() => new Error(string.Empty);
        public static Error WithMessage(string message, string title) => new Error(message, title);
    }
}
