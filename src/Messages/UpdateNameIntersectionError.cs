/*
 * A notice about a name clash error that can only be built through its two factories, because the
 * constructor is private. WithError wraps the given Error as an Option, and AsFixed passes a null
 * Error through the same conversion.
 */
using FunctionalProgramming;

namespace StEditor.Application.Messages
{
    public sealed class UpdateNameIntersectionError
    {
        public Option<Error> Error { get; }

        private UpdateNameIntersectionError(Option<Error> error)
        {
            Error = error;
        }

        public static UpdateNameIntersectionError AsFixed()
        {
            return new UpdateNameIntersectionError((Error)null!);
        }
        public static UpdateNameIntersectionError WithError(Error error)
        {
            return new UpdateNameIntersectionError(error);
        }
    }
}
