using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviVel.ProArtAgentApp.AIOTDevice
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Unwinds a chain of exceptions and returns each exception in it.
        /// </summary>
        /// <param name="exception">The top exception.</param>
        /// <param name="unwindAggregate"><c>true</c> to automatically unwind an AggregateException.</param>
        /// <returns>The exceptions from most outer to most inner.</returns>
        internal static IEnumerable<Exception> Unwind(this Exception exception, bool unwindAggregate = false)
        {
            // Evaluation is lazy. A null exception yields nothing. Each exception is returned
            // before its inner exceptions.
            while (exception is not null)
            {
                yield return exception;

                if (!unwindAggregate)
                {
                    exception = exception.InnerException;
                }
                else
                { 
                    // Each inner exception of the aggregate is walked depth first.
                    if (exception is AggregateException aggEx && aggEx.InnerExceptions != null)
                    {
                        foreach (var ex in aggEx.InnerExceptions)
                        {
                            foreach (var innerEx in Unwind(ex, true))
                            {
                                yield return innerEx;
                            }
                        }
                    }

                    // The aggregate's own InnerException is followed as well.
                    exception = exception.InnerException;
                }
            }
        }
    }
}
