/*
 * Checks database readiness in the background: a fire-and-forget task calls GetDbContext
 * repeatedly until one call returns without throwing, and the caller neither waits nor sees any
 * result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Simplex.Common.Database.Infrastructure.Interfaces;

namespace Simplex.Common.Database.Infrastructure.Extensions
{
    public static class ConnectionManagerExtensions
    {
        public static void CheckCreation(this IConnectionManager @this)
        {
            Task.Run(() =>
            {
                while (true)
                {
                    try
                    {
                        @this.GetDbContext();
                        break;
                    }
                    catch (Exception)
                    {
                        // Any exception counts as not ready; the task waits two seconds and
                        // retries, with no retry limit.
                        Thread.Sleep(2000);
                    }
                }
            });
        }
    }
}
