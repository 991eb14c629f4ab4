/*
 * Storage contract in two layers: a non-generic base that clears a store, and a typed layer for
 * queries, saves, deletes and updates, each wrapped in IResult.
 */
using Senticode.Base.Interfaces;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Simplex.Common.Interfaces.Services.Data
{
	public interface IDataBaseService
	{
		/// <summary>
		/// The non-generic base lets a caller clear a store without knowing its item type.
		/// </summary>
		Task<IResult> DeleteAllAsync();
	}

	public interface IDataBaseService<T> : IDataBaseService
	{
		/// <summary>
		/// The filter is a plain delegate, not an expression tree, and it defaults to null.
		/// </summary>
		Task<IResult<IEnumerable<T>>> GetAsync(System.Func<T, bool> condition = null);
		Task<IResult<T>> SaveAsync(T obj);
		Task<IResult<IEnumerable<T>>> SaveAsync(IEnumerable<T> objs);
		Task<IResult> DeleteAsync(T obj);
		Task<IResult> DeleteAsync(IEnumerable<T> objs);
		Task<IResult<T>> UpdateAsync(T obj);
		Task<IResult> UpdateAsync(IEnumerable<T> objs);
	}
}
