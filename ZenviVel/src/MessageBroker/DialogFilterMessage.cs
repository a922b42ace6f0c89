/*
 * Set only through the constructor: carries the calibrating-filter visibility flag plus an
 * optional message and loading flag, both null when omitted.
 */
namespace ZenviVel.MessageBroker
{
	public class DialogFilterMessage
	{
		public bool IsShowCalibratingFilter { get; private set; } = false;

		public string? Message { get; private set; } = null;

		public bool? IsShowLoading { get; private set; } = null;

		public DialogFilterMessage(bool isShow, string? message = null, bool? isShowLoading = null)
		{
			IsShowCalibratingFilter = isShow;
			Message = message;
			IsShowLoading = isShowLoading;
		}
	}
}
