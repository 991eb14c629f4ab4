// Stands in for the Senticode.Base library: entity contracts.
using System;

namespace Senticode.Base.Interfaces
{
    public interface IEntity
    {
    }

    public interface IEntity<TKey> : IEntity
    {
        // Declared here, not inherited: callers find it by reflection on IEntity<TKey>.
        TKey Id { get; set; }
    }

    public interface IUniqueEntity : IEntity<Guid>
    {
    }
}
