// Stands in for the Senticode.Base library: result contracts.
using System;

namespace Senticode.Base.Interfaces
{
    public interface IResult
    {
        bool IsSuccessful { get; }

        Exception Exception { get; }
    }

    public interface IResult<T> : IResult
    {
        T Object { get; }
    }
}
