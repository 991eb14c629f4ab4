/*
 * Extends the plain context provider with service membership and two getters that build contexts
 * from a DbConfig, one ordinary and one strong variant.
 */
using Microsoft.EntityFrameworkCore;
using Senticode.Base.Interfaces;
using Simplex.Common.Interfaces.Services.Data;

namespace Simplex.Common.Database.Infrastructure.Interfaces
{
    public interface ISqLiteConnectionManager : IConnectionManager, IService
    {
        DbContext GetDbContext(DbConfig config);
        DbContext GetDbStrongContext(DbConfig config);
    }
}
