/*
 * Provides create, read, update and delete operations for entities of type T, keyed by a Guid Id,
 * on top of Entity Framework Core. Every public method gets a new DbContext from the connection
 * manager, uses it for one operation, and disposes it before returning, so no tracked state is
 * carried from one call to the next. Failures are not thrown. They are caught and returned inside
 * a Result, which callers check through IsSuccessful and Exception. SaveAsync with a single object
 * decides between an insert and UpdateAsync by first looking the Id up through FindAsync. All
 * updates go through the private Update helper, which copies values onto a freshly loaded copy of
 * the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Interfaces.Services.Data;
using Microsoft.EntityFrameworkCore;
using Senticode.Base;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Database.Infrastructure
{
    /// <summary>
    /// DataBaseService for classes with Key of type <see cref="Guid"/>
    /// </summary>
    public class GuidIdDataBaseService<T> 
        : IGuidIdDataBaseService<T> 
        where T : class, IUniqueEntity
    {
        /// <summary>
        /// The source of a new DbContext for each operation. The service stores no context of its
        /// own.
        /// </summary>
        private readonly IConnectionManager _connectionManager;

        /// <summary>
        /// Initializes a new instance of service by the specified connection manager.
        /// </summary>
        /// <param name="connectionManager">DbContext provider</param>
        public GuidIdDataBaseService(IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
        }
        /// <summary>
        /// Because the condition is a Func and not an Expression, Where runs in memory. Every row
        /// of the set is loaded first and then filtered, and Task.Run keeps that synchronous ToList
        /// off the caller's thread.
        /// </summary>
        public async Task<IResult<IEnumerable<T>>> GetAsync(Func<T, bool> condition)
        {
            return await Task.Run(() =>
            {
                // A null condition is replaced with one that matches everything, so a null filter
                // returns the whole set.
                if(condition == null)
                {
                    condition = (data) => true;
                }
               
                try
                {
                    using var db = _connectionManager.GetDbContext();

                    return new Result<IEnumerable<T>>(
                        db.Set<T>()
                            .Where(condition)
                            .ToList());
                }
                catch (Exception ex)
                {
                    return new Result<IEnumerable<T>>(ex);
                }
            });
        }

        /// <summary>
        /// The Select projection reads only the Id of each row, without building full entities.
        /// </summary>
        public async Task<IResult<IList<Guid>>> GetAllIdsAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var db = _connectionManager.GetDbContext();

                    return new Result<IList<Guid>>(
                        db.Set<T>().Select(e => e.Id).ToList());
                }
                catch (Exception ex)
                {
                    return new Result<IList<Guid>>(ex);
                }
            });
        }

        /// <summary>
        /// When no row has this id, the result is still successful and its Object is null.
        /// SaveAsync relies on this to choose between an update and an insert.
        /// </summary>
        public async Task<IResult<T>> FindAsync(Guid id)
        {
            try
            {
                using var db = _connectionManager.GetDbContext();

                return new Result<T>(
                    await db.Set<T>().FindAsync(id));
            }
            catch (Exception ex)
            {
                return new Result<T>(ex);
            }
        }

        public async Task<IResult<T>> SaveAsync(T obj)
        {
            if (obj is null)
            {
                return new Result<T>(new ArgumentNullException());
            }

            try
            {
                // GetDbContext turns a failure to create the context into an unsuccessful Result.
                // The else branch passes that exception back instead of throwing it.
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // An object whose Id is Guid.Empty is always inserted. A non-empty Id is
                        // checked against the store first.
                        if (obj.Id != default)
                        {
                            // FindAsync and UpdateAsync each open and dispose their own context,
                            // so the context opened here is used only on the insert path. If the
                            // lookup fails or finds nothing, control falls through to the insert.
                            var foundResult = await FindAsync(obj.Id);
                            if (foundResult.IsSuccessful && foundResult.Object != default)
                            {
                                return await UpdateAsync(obj);
                            }
                        }

                        // AddAsync marks the object as Added, and SaveChangesAsync writes it. On
                        // success the same instance is returned.
                        await dbContext.AddAsync(obj);
                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result<T>(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result<T>(ex);
            }

            return new Result<T>(obj);
        }

        public async Task<IResult<IEnumerable<T>>> SaveAsync(IEnumerable<T> objs)
        {
            if (objs is null)
            {
                return new Result<IEnumerable<T>>(new ArgumentNullException());
            }

            // The sequence is materialized once, so the list passed to AddRangeAsync is the same
            // one returned in the result.
            var objsList = objs.ToList();

            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // Every item is inserted with no check for existing Ids, and all of them
                        // are written in a single SaveChangesAsync.
                        await dbContext.AddRangeAsync(objsList);
                        await dbContext.SaveChangesAsync();
                    }
                }
                else 
                {
                    return new Result<IEnumerable<T>>(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result<IEnumerable<T>>(ex);
            }

            return new Result<IEnumerable<T>>(objsList);
        }

        public async Task<IResult> DeleteAsync(T obj)
        {
            if (obj is null)
            {
                return new Result(new ArgumentNullException());
            }

            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // Remove attaches the detached object to this new context and marks it
                        // Deleted. Only its key matters for the delete.
                        dbContext.Remove(obj);
                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result<IEnumerable<T>>(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }

        public async Task<IResult> DeleteAsync(Guid id)
        {
            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        var dbSet = dbContext.Set<T>();
                        // If no row has this id, FindAsync returns null and Remove is then called
                        // with null. The resulting exception is caught below and returned as a
                        // failed result.
                        dbSet.Remove(await dbSet.FindAsync(id));

                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result<IEnumerable<T>>(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }

        public async Task<IResult> DeleteAsync(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                return new Result(new ArgumentNullException());
            }

            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // All objects are marked Deleted in one context and removed in a single
                        // SaveChangesAsync, so they are saved together.
                        dbContext.RemoveRange(objs);
                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }

        public async Task<IResult<T>> UpdateAsync(T obj)
        {
            if (obj is null)
            {
                return new Result<T>(new ArgumentNullException());
            }

            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // Update copies the object's values onto the stored row tracked by this
                        // context. Only the columns whose values differ are then written by
                        // SaveChangesAsync.
                        Update(dbContext, obj);
                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result<T>(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result<T>(ex);
            }

            return new Result<T>(obj);
        }

        public async Task<IResult> UpdateAsync(IEnumerable<T> objs)
        {
            if (objs == null)
            {
                return new Result(new ArgumentNullException());
            }
            
            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        // Every object is applied to the same context before one SaveChangesAsync,
                        // so all the changes are saved together.
                        foreach (var obj in objs)
                        {
                            Update(dbContext, obj);
                        }
                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }

        public async Task<IResult> DeleteAllAsync()
        {
            try
            {
                var dbCtxResult = GetDbContext();
                if (dbCtxResult.IsSuccessful)
                {
                    using (var dbContext = dbCtxResult.Object)
                    {
                        var dbSet = dbContext.Set<T>();

                        // The whole set is loaded into memory first, and each loaded entity is
                        // then marked Deleted. SaveChangesAsync issues the deletes for all of
                        // them.
                        dbSet.RemoveRange(dbSet.ToList());

                        await dbContext.SaveChangesAsync();
                    }
                }
                else
                {
                    return new Result(dbCtxResult.Exception);
                }
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }

        /// <summary>
        /// Loads the stored entity that has the same primary key as the given entity, then
        /// overwrites its current values with the entity's values. The context can then compare
        /// these against the original values it loaded.
        /// </summary>
        private void Update<TEntity>(DbContext dbContext, TEntity entity)
           where TEntity : class
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            var type = entity.GetType();

            // The runtime type of the entity, not TEntity, is used to find the model's entity type
            // and its primary key. A subclass instance therefore resolves to its own mapping.
            var entityType = dbContext.Model.FindEntityType(type);
            var key = entityType.FindPrimaryKey();

            // Key values are collected in the order the model lists the key properties. For a
            // single Id key this is an array of one element holding the Guid.
            var keys = new object[key.Properties.Count];
            int i = 0;

            foreach (var property in key.Properties)
            {
                // The value is read through a public instance property of the same name. If no
                // such property exists, the slot is left null and the index does not advance.
                var propertyInfo = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);

                if (propertyInfo != null)
                {
                    keys[i++] = propertyInfo.GetValue(entity);
                }
            }

            // Find returns the tracked instance if this context already has one, and otherwise
            // queries the store by key.
            var existingEntity = dbContext.Find(type, keys);

            if(dbContext.Entry(existingEntity).State == EntityState.Modified)
            {
                dbContext.Update(existingEntity);
            }

            // SetValues copies scalar property values only. Navigation properties on the passed
            // entity are not applied to the stored entity.
            dbContext.Entry(existingEntity).CurrentValues.SetValues(entity);
            dbContext.Entry((TEntity)existingEntity);
        }

        /// <summary>
        /// Wraps context creation so that callers can branch on IsSuccessful instead of catching
        /// the exception themselves.
        /// </summary>
        private Result<DbContext> GetDbContext()
        {
            try
            {
                return new Result<DbContext>(_connectionManager.GetDbContext());
            }
            catch (Exception ex)
            {
                return new Result<DbContext>(ex);
            }
        }

        /// <summary>
        /// Unlike GetAsync, the filter is an Expression, so Where is translated into the database
        /// query and only matching rows are loaded.
        /// </summary>
        public async Task<IResult<IList<T>>> FindAsync(System.Linq.Expressions.Expression<Func<T, bool>> expr)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var db = _connectionManager.GetDbContext();

                    return new Result<IList<T>>(db.Set<T>().Where(expr).ToList());

                }
                catch (Exception ex)
                {
                    return new Result<IList<T>>(ex);
                }
            });
        }

        public async Task<IResult> DeleteAsync(System.Linq.Expressions.Expression<Func<T, bool>> expr)
        {
            try
            {
                using var db = _connectionManager.GetDbContext();

                // Passing the query to RemoveRange runs it and loads the matching entities, which
                // are then marked Deleted. When nothing matches, SaveChangesAsync has nothing to
                // write and the result is successful.
                db.Set<T>().RemoveRange(db.Set<T>().Where(expr));

                await db.SaveChangesAsync();

            }
            catch (Exception ex)
            {
                return new Result(ex);
            }

            return new Result(null);
        }
    }
}
