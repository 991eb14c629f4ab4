/*
 * Extends the typed storage contract with key-based access. The Guid-keyed variant, for unique
 * entities only, adds find and delete by id or by expression and lists all ids. The int-keyed
 * variant instead hands out the next id and finds or deletes by int id.
 */
using Senticode.Base.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Simplex.Common.Interfaces.Services.Data
{
	public interface IGuidIdDataBaseService<T> : IDataBaseService<T> where T : IUniqueEntity
	{
		Task<IResult> DeleteAsync(Guid id);

		Task<IResult> DeleteAsync(Expression<Func<T, bool>> expr);

		Task<IResult<T>> FindAsync(Guid id);

		Task<IResult<IList<T>>> FindAsync(Expression<Func<T, bool>> expr);

		Task<IResult<IList<Guid>>> GetAllIdsAsync();
	}

	public interface IIntIdDataBaseService<T> : IDataBaseService<T>
	{
		Task<IResult<int>> GetNextIdAsync();

		Task<IResult> DeleteAsync(int id);

		Task<IResult<T>> FindAsync(int id);
	}
}
