namespace Simplex.Common.Entities
{
    /// <summary>
    /// One compatible module or system, known by its product name.
    /// </summary>
    public class ModuleAndSystem
    {
        public string Name { get; set; }
    }
}
