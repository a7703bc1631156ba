/*
 * Status values for resending errors, from start to finish.
 */
namespace cz.GarviZo.Error.Core.Tools {
	public enum eResendErrorStatus {
		Started = 0,
		Starting = 1,
		Sending = 2,
		Processed = 3,
		Error = 4,
		Finished = 5
	}
}
