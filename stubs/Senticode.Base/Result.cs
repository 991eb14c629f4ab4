// Stands in for the Senticode.Base library: the outcome of an operation, failed when it carries an exception.
using System;
using Senticode.Base.Interfaces;

namespace Senticode.Base
{
    public class Result : IResult
    {
        public Result() { }

        public Result(Exception exception) => Exception = exception;

        public bool IsSuccessful => Exception == null;

        public Exception Exception { get; }
    }

    public class Result<T> : IResult<T>
    {
        public Result(T obj) => Object = obj;

        public Result(Exception exception) => Exception = exception;

        public Result(Exception exception, T obj)
        {
            Exception = exception;
            Object = obj;
        }

        public bool IsSuccessful => Exception == null;

        public Exception Exception { get; }

        public T Object { get; }
    }
}
