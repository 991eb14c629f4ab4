/*
 * Fetches the database name and the last delete time from the web service. Each call is wrapped in
 * IResult and can be cancelled, and the time may be null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Web
{
    public interface IDatabaseInformationWebService
    {
        public Task<IResult<string>> GetDatabaseNameAsync(CancellationToken cancellationToken = default);

        public Task<IResult<DateTime?>> GetLastDeleteDateTime(CancellationToken cancellationToken = default);
    }
}
