/*
 * Walks the InnerException chain of an AggregateException and returns the deepest exception. It
 * returns null when the argument or its first inner exception is null.
 */
using System;

namespace ValvoTec.Core.Utils
{
    public static class ExceptionUtils
    {
        public static Exception ExtractInnerException(AggregateException exceptionTree)
        {
            if (exceptionTree == null)
            {
                return null;
            }
            var innerException = exceptionTree.InnerException;
            // For Aggregate → A → B, the loop stops at B because B has no inner exception.
            while (innerException != null)
            {
                if (innerException.InnerException == null)
                {
                    break;
                }
                innerException = innerException.InnerException;
            }
            return innerException;
        }
    }
}
