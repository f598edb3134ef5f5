/*
 * Text constants for the pin pad's backspace, OK and cancel buttons and its hide-input checkbox.
 */
namespace Garvoria.ePad
{
	struct PinPadConstants
	{
		public const string BACKSPACE_BUTTON_DEFAULTTEXT = "BACKSPACE";
		public const string OK_BUTTON_DEFAULTTEXT = "OK";
		public const string CANCEL_BUTTON_DEFAULTTEXT = "CANCEL";
        public const string SEC_CHECKBOX_DEFAULTTEXT = "Hide the input";
      
	}
}
