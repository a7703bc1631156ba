/*
 * Integer codes 0 to 4 for a document's completion state; zero is NoResult.
 */
namespace cz.GarviZo.Interfaces.IdentityReaderRest.Enums
{
    public enum eDocCompletionState
    {
        NoResult = 0,
        Success = 1,
        Error = 2,
        Canceled = 3,
        AccessKeyRequired = 4
    }
}
