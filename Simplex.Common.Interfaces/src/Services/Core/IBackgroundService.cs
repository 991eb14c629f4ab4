/*
 * Runs an async action in background mode under a name, which defaults to SimplexBackgroundTask.
 */
using System;
using System.Threading.Tasks;

namespace Simplex.Common.Interfaces.Services.Core
{
    public interface IBackgroundService
    {
        public Task RunInBackgroundMode(Func<Task> action, string name = "SimplexBackgroundTask");
    }
}
