/*
 * Declares a single operation that supplies an Entity Framework Core database context.
 */
using Microsoft.EntityFrameworkCore;

namespace Simplex.Common.Database.Infrastructure.Interfaces
{
    public interface IConnectionManager
    {
        DbContext GetDbContext();
    }
}
