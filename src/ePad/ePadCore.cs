/*
 * Declarations for working with one pad at a time. IePadCore opens a device by byte index and
 * exposes its count, serial number, firmware, pad size and pen-data ranges through the structs
 * below. Raw USB input reports and pen samples leave through the non-COM delegates or through the
 * dispatch event interface IUSBInDataReportEvent. HERROR lists the failure codes. Nothing here has
 * a body; implementing classes supply the behavior.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace Garvoria.ePad
{
	namespace ePadCore
	{

		//
		// ePadCore interface definition
		//
		[Guid("2D972612-2DD8-4f73-B0D9-2885C161F357")]
		public interface IePadCore
		{
			int DeviceCount { get; } 
			int OpenedDeviceIndex { get; } 
			string ProviderDescription { get; } 
			string SerialNumber { get; } 
			Guid SerialNumberGUID  { get; } 
			DevicePadInfo PadInfo { get; } 
			DeviceFWInfo  FWInfo { get; }
			DeviceSignatureDataRange SignatureDataRange { get; }

			/// <summary>
			/// deviceIndex is a byte, so only indices 0 to 255 can be passed, even though
			/// DeviceCount is an int.
			/// </summary>
			void Open(byte deviceIndex);
			void Close();
			void Reset();
		}


		/// <summary>
		/// Hidden from COM; IPadVisionEvent.SignatureDataEvent is the COM-facing method with the
		/// same four parameters.
		/// </summary>
		[ComVisible(false)]
		public delegate void SignatureDataDelegate(int xAxis, int yAxis, int pressure, int timeStamp);

		[ComVisible(false)]
		public delegate void USBInReportDelegate(byte[] rpt);

		//
		// Event Dispatcher interface defination
		//
		[Guid("0F82C6F5-57AC-4663-9301-41DCC18E3F3B"), InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
		public interface IUSBInDataReportEvent
		{
			/// <summary>
			/// As a dispinterface, COM sinks bind by DispId rather than by vtable slot, so changing
			/// this number breaks existing late-bound clients.
			/// </summary>
			[DispId(1)]
			void USBInDataReportEvent(byte[] rpt);
		}

		//
		// Device Information data structures
		// 
		public struct DeviceFWInfo
		{
			public Guid BusType;
			/// <summary>
			/// Vid and Pid are signed shorts, so identifiers above 0x7FFF read back as negative
			/// numbers.
			/// </summary>
			public short Vid;
			public short Pid;
			public short BcdRevision;
			public int BuildNum;
		};

		public struct DevicePadInfo
		{
			public DeviceSignatureDataRange sigRange;
			public double SignAreaWidthInInch;
			public double signAreaHeightInInch;
		}
		public struct DeviceSignatureDataRange
		{
			public ValueRange XRange;
			public ValueRange YRange;
			public ValueRange PRange;
			public double TimeStampUnit;
		}
		public struct ValueRange
		{
			public int Min;
			public int Max;
		}


		/// <summary>
		/// Every value has bit 31 set, the HRESULT failure bit, so cast to int each one is
		/// negative: F_NOTOPEN 0x80000100 becomes -2147483392. The Description texts can be read
		/// through reflection to build messages.
		/// </summary>
		public enum HERROR :uint
		{

			[Description("Not open")]
			F_NOTOPEN = 0x80000100,

			[Description("Invalid value")]
			F_INVALIDVALUE = 0x80000200,

			[Description("Too long")]
			F_TOOLONG = 0x80000300,

			[Description("Internal error")]
			F_INTERNAL_ERROR = 0x80000400,

			[Description("Error from USB API")]
			F_USBAPI_ERROR = 0x80000500,

			[Description("Error in SIF file")]
			F_SIF_ERROR = 0x80000600,

			[Description("SIF font file not found")]
			F_SIF_NOTFOUND = 0x80030002,

			[Description("Medium Full")]
			F_STORAGEFULL = 0x80030070,

			[Description("font size to big")]
			F_SIF_FONTSIZE_ERROR = 0x80030080,

			[Description("Timeout")]
			F_TIMEOUT = 0x800A1527,
		};

	} // end of namespace ePadCore

} // end of namespace Garvoria.EPad
