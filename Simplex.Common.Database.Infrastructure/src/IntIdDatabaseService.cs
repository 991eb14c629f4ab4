/*
 * Wraps Entity Framework Core operations on entities of type T that have integer identifiers, so
 * each call returns a result object instead of throwing. Each public method obtains its own
 * DbContext from the injected connection manager, mostly through the private GetDbContext helper.
 * It works inside a using block and disposes the context before returning. Exceptions from context
 * creation, queries or SaveChangesAsync are caught and placed into the returned result. The
 * single-entity SaveAsync chains FindAsync and UpdateAsync, so one save can open up to three
 * separate contexts.
 */
using Microsoft.EntityFrameworkCore;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Interfaces.Services.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Simplex.Common.Database.Infrastructure
{
    /// <summary>
    /// Предоставляет функционал для работы с БД для сущностей по типу идентификатора int
    /// </summary>
    /// <typeparam name="T">Тип сущности</typeparam>
    public class IntIdDatabaseService<T> : IIntIdDataBaseService<T>
        where T : class, IEntity
    {
        /// <summary>
        /// Factory for contexts; held for the lifetime of the service, while each context it
        /// creates lives only for one method call.
        /// </summary>
        private readonly IConnectionManager _connectionManager;

        /// <summary>
        /// Конструктор класса IntIdDatabaseService
        /// </summary>
        /// <param name="connectionManager">Сервис для формирования подключения к БД</param>
        public IntIdDatabaseService(IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
        }

        #region Методы для получения данных 

        /// <inheritdoc />
        public async Task<IResult<IEnumerable<T>>> GetAsync(Func<T, bool> condition)
        {
            // Runs on the thread pool because the query below is synchronous, so the awaiting
            // caller is not blocked while rows are read.
            return await Task.Run(() =>
            {
                // A null condition becomes a predicate that accepts every row, so passing null
                // returns the whole table.
                if (condition == null) condition = (data) => true;
                try
                {
                    using (var db = _connectionManager.GetDbContext())
                    {
                        // The condition is a Func rather than an Expression, so Where binds to the
                        // in-memory enumerable version. The whole set is read from the database
                        // and then filtered, and ToList materializes the rows before the context
                        // is disposed.
                        return new Result<IEnumerable<T>>(db.Set<T>().Where(condition).ToList());
                    }
                }
                catch (Exception e)
                {
                    return new Result<IEnumerable<T>>(e);
                }
            });
        }

        /// <inheritdoc />
        public async Task<IResult<T>> FindAsync(int id)
        {
            // Takes the context straight from the connection manager rather than through
            // GetDbContext, so a failure creating the context lands in the same catch as a failed
            // lookup.
            try
            {
                using (var db = _connectionManager.GetDbContext())
                {
                    // FindAsync looks up by primary key; a missing id yields null wrapped in a
                    // result rather than an exception.
                    return new Result<T>(await db.Set<T>().FindAsync(id));
                }
            }
            catch (Exception e)
            {
                return new Result<T>(e);
            }
        }

        #endregion

        #region Методы для сохранения данных

        /// <inheritdoc />
        public async Task<IResult<T>> SaveAsync(T obj)
        {
            // Null input is reported through the result instead of being thrown.
            if (obj == null) return new Result<T>(new ArgumentNullException());
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Если присутствует ID, проверяем наличие записи
                        if (((IEntity<int>)obj).Id != default)
                        {
                            // The lookup runs in its own context via FindAsync. An Id of 5 that is
                            // already stored leads to UpdateAsync, while an Id of 5 that is
                            // absent, or an Id of 0, falls through to insertion. The casts to
                            // IEntity<int> throw InvalidCastException when T does not implement
                            // that interface, and the catch below returns it as a failed result.
                            IResult<T> res = await FindAsync(((IEntity<int>)obj).Id);
                            // В случае успешного обращения к БД и наличии записи, выполняем обновление
                            if (res.IsSuccessful && res.Object != default)
                            {
                                // UpdateAsync opens yet another context; the one opened above
                                // stays unused and is disposed when the using block exits on
                                // return.
                                return await UpdateAsync(obj);
                            }
                        }
                        // Если записи в БД не найдено, сохраняем
                        await dbContext.AddAsync(obj);
                        // Insert path, reached when Id is the default 0, when the lookup found
                        // nothing, or when the lookup itself failed.
                        await dbContext.SaveChangesAsync();
                    }
                    // Returns the same instance that was passed in; after saving, the context
                    // writes store-generated values such as the key back into it.
                    return new Result<T>(obj);
                }
                // Context creation failed, and the exception captured by GetDbContext is passed
                // through.
                return new Result<T>(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result<T>(e);
            }
        }

        /// <inheritdoc />
        public async Task<IResult<IEnumerable<T>>> SaveAsync(IEnumerable<T> objs)
        {
            if (objs == null) return new Result<IEnumerable<T>>(new ArgumentNullException());
            // Materializes the input once so the same list is both added and returned, instead of
            // enumerating a lazy sequence twice.
            List<T> list = objs.ToList();
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Every item is inserted as new; unlike the single-item overload, no
                        // lookup by Id is made.
                        await dbContext.AddRangeAsync(list);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result<IEnumerable<T>>(list);
                }
                return new Result<IEnumerable<T>>(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result<IEnumerable<T>>(e);
            }
        }

        #endregion

        #region Методы для удаления записей

        /// <inheritdoc />
        public async Task<IResult> DeleteAsync(T obj)
        {
            //Проверяем на наличие значения
            if (obj == null) return new Result(new ArgumentNullException());
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Remove attaches the detached entity and marks it deleted. The DELETE is
                        // issued by SaveChangesAsync and matches the row by the key held in obj.
                        dbContext.Remove(obj);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result(null);
                }
                return new Result<IEnumerable<T>>(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result(e);
            }
        }

        /// <inheritdoc />
        public async Task<IResult> DeleteAsync(int id)
        {
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Loads the entity by key first, so it is tracked by this context before
                        // removal.
                        T dbObj = await dbContext.Set<T>().FindAsync(id);
                        dbContext.Set<T>().Remove(dbObj);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result(null);
                }
                return new Result<IEnumerable<T>>(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result(e);
            }
        }

        /// <inheritdoc />
        public async Task<IResult> DeleteAsync(IEnumerable<T> objs)
        {
            if (objs == null) return new Result(new ArgumentNullException());
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // All given entities are marked deleted and removed in a single
                        // SaveChangesAsync call.
                        dbContext.RemoveRange(objs);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result(null);
                }
                return new Result(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result(e);
            }
        }

        /// <inheritdoc />
        public async Task<IResult> DeleteAllAsync()
        {
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        var data = dbContext.Set<T>();
                        // ToList reads every row into memory and each is then marked deleted, so
                        // the save issues one delete per entity; an empty table saves nothing.
                        data.RemoveRange(data.ToList());
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result(null);
                }
                return new Result(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result(e);
            }
        }

        #endregion

        #region Методы для обновления записей

        /// <inheritdoc />
        public async Task<IResult<T>> UpdateAsync(T obj)
        {
            // Обязательно проверяем переменную
            if (obj == null) return new Result<T>(new ArgumentNullException());
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Update attaches the entity and marks every property modified, so all
                        // columns are written from obj. The context is fresh, so no other tracked
                        // copy can conflict.
                        dbContext.Update(obj);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result<T>(obj);
                }
                return new Result<T>(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result<T>(e);
            }
        }

        /// <inheritdoc />
        public async Task<IResult> UpdateAsync(IEnumerable<T> objs)
        {
            if (objs == null) return new Result(new ArgumentNullException());
            try
            {
                var contextResults = GetDbContext();
                if (contextResults.IsSuccessful)
                {
                    using (var dbContext = contextResults.Object)
                    {
                        // Same behaviour as the single update, applied to every item and saved in
                        // one call.
                        dbContext.UpdateRange(objs);
                        await dbContext.SaveChangesAsync();
                    }
                    return new Result(null);
                }
                return new Result(contextResults.Exception);
            }
            catch (Exception e)
            {
                return new Result(e);
            }
        }

        #endregion

        #region Вспомогательные методы

        /// <inheritdoc />
        public async Task<IResult<int>> GetNextIdAsync()
        {
            // Runs on the thread pool because Max below executes synchronously.
            return await Task.Run(() =>
            {
                try
                {
                    var contextResults = GetDbContext();
                    if (contextResults.IsSuccessful)
                    {
                        using (var dbContext = contextResults.Object)
                        {
                            // Builds x => (int?)x.Id by hand because T is only constrained to
                            // IEntity, so a typed lambda cannot reference the integer Id property
                            // directly.
                            ParameterExpression param = Expression.Parameter(typeof(T), "x");
                            MemberExpression member = Expression.Property(param, typeof(IEntity<int>).GetProperty(nameof(IEntity<int>.Id))); //Обращаемся к свойству Id
                            UnaryExpression convert = Expression.Convert(member, typeof(int?)); // Конвертируем в nullable (Т.к. Max может вернуть null в пустой коллекции)
                            Expression<Func<T, int?>> expr = Expression.Lambda<Func<T, int?>>(convert, param);
                            // Max over int? yields null for an empty table instead of throwing;
                            // for stored ids 3 and 7 it yields 7.
                            int? maxId = dbContext.Set<T>().Select(expr).Max();
                            // An empty table turns null into 0, so the next id is 1; a maximum of
                            // 7 gives 8.
                            return new Result<int>(maxId.GetValueOrDefault() + 1);
                        }
                    }
                    return new Result<int>(contextResults.Exception);
                }
                catch (Exception e)
                {
                    return new Result<int>(e);
                }
            });
        }

        /// <summary>
        /// Wraps context creation so that a throwing factory yields a failed result. Callers check
        /// that result through IsSuccessful before using the context.
        /// </summary>
        private Result<DbContext> GetDbContext()
        {
            try
            {
                return new Result<DbContext>(_connectionManager.GetDbContext());
            }
            catch (Exception e)
            {
                return new Result<DbContext>(e);
            }
        }
        #endregion
    }
}
