namespace cz.GarviZo.Error.Core.Interfaces {
    /// <summary>
    /// Marks a value whose content is never written into an error report (it shows as "Skipped").
    /// </summary>
    public interface IErrorModuleSkip {
    }
}
