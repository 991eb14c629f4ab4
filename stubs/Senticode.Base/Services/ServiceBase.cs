// Stands in for the Senticode.Base library: a service whose initialize and release steps report failures as results.
using System;
using Senticode.Base.Interfaces;

namespace Senticode.Base.Services
{
    public abstract class ServiceBase : IService
    {
        public bool IsInitialized { get; protected set; }

        public bool IsInitializing { get; protected set; }

        public bool IsReleasing { get; protected set; }

        public virtual IResult Initialize() => Initialize(() => { });

        public virtual IResult Release() => Release(() => { });

        protected IResult Initialize(Action action)
        {
            IsInitializing = true;
            try
            {
                action();
                IsInitialized = true;
                return new Result();
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }
            finally
            {
                IsInitializing = false;
            }
        }

        protected IResult Release(Action action)
        {
            IsReleasing = true;
            try
            {
                action();
                IsInitialized = false;
                return new Result();
            }
            catch (Exception ex)
            {
                return new Result(ex);
            }
            finally
            {
                IsReleasing = false;
            }
        }
    }
}
