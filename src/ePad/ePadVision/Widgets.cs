using System;
using System.Text;
using System.Runtime.InteropServices;
using Garvoria.ePad;
using Garvoria.ePad.ePadCore;

namespace Garvoria.ePad.ePadVision
{ 
	/// <summary>
	/// Exposed to COM with a fixed GUID and no generated class interface; callers bind through
	/// IWidgets.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None),
	GuidAttribute("FECBBF04-BF10-41e5-8F4E-E98BEE980587")]
	//Widgets implements IWidgets interface.
	public class Widgets : IWidgets
	{
		//private members
		private ePadVision m_provider;

		//private ctor
		private Widgets(){m_provider = null;}

		//internal propose.
		internal Widgets(ePadVision provider)
		{
			m_provider = provider;
		}

		#region public methods
		// Description:
		//		Create a widget at the specified screen position.
		// Parameters:
		//		wInfo  - A structure containing information about the widget to be created.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	

		public void CreateWidget(WidgetInfo wInfo)
		{
			if (m_provider != null)
			{
				// Creating a widget this way turns off the provider's PIN-pad mode.
				m_provider.m_bPinPadMode = false;
				m_provider.CreateWidget(wInfo);
			}
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Delete a widget.
		// Parameters:
		//		widgetID	- Widget handle.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	
		public void DeleteWidget(byte widgetID)
		{
			if (m_provider != null)
				m_provider.DeleteWidget(widgetID);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}


		// Description:
		//		Change the widget text.
		// Parameters:
		//		widgetID	    - Widget handle.
		//		text	        - Text to assign to the widget.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////
		public void SetWidgetText(byte widgetID, string text)
		{
			if (m_provider != null)
			{
				m_provider.SetWidgetText(widgetID, text);
			}
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Enable or disable a widget.
		// Parameters:
		//		widgetID	- Widget handle.
		//      enable      - TRUE to enable the widget, FALSE to disable the widget.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	
		public void EnableWidget(byte widgetID, bool bEnable)
		{
			if (m_provider != null)
				 m_provider.EnableWidget(widgetID, bEnable);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Show or hide a widget.
		// Parameters:
		//		widgetID	- Widget handle.
		//      show        - TRUE to show the widget, FALSE to hide the widget.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	
		public void ShowWidget(byte widgetID, bool bShow)
		{
			if (m_provider != null)
				 m_provider.ShowWidget(widgetID, bShow);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Removes all the widgets.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	
		public void RemoveAllWidgets()
		{
			if (m_provider != null)
				m_provider.RemoveAllWidgets(false);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Move a widget to another screen position.
		// Parameters:
		//		widgetID	- Widget handle.
		//		xPos		- Requested left position for widget.
		//		yPos		- Requested top position for widget.
		// Returns:
		//      NULL
		// Exception:
		//      ePadException
		///////////////////////////////////	
		public void MoveWidget(byte widgetID, Int16 xPos, Int16 yPos)
		{
			if (m_provider != null)
				m_provider.MoveWidget(widgetID, xPos, yPos);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		// Description:
		//		Change the widget check state (for a checkbox widget only).
		// Parameters:
		//		widgetID	- Widget handle.
		//		check		- TRUE to set the checkbox, FALSE to uncheck the checkbox.
		// Returns:
		//      NULL
		///////////////////////////////////	
		public void SetWidgetChecked(byte widgetID, bool check) 
		{
			if (m_provider != null)
				m_provider.SetWidgetChecked(widgetID, check);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		/// <summary>
		/// The false flag here is the opposite of DisplayPinPad, which loads its layout with true.
		/// </summary>
		public void LoadWidgetLayout(string XMLDocument)
		{
			if (m_provider != null)
				m_provider.LoadWidgetLayout(XMLDocument, false);
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		///////////////////////////////////////////////////////////////////////////////
		// FUNCTION:   DisplayPinPad
		//
		// DESCRIPTION: Display a widget layout and wait for a response from its widgets,
		// or until the timeout elapses.
		//
		// PARAMETERS:
		//		xmlData     - (BSTR) XML widget layout
		//      timeOut     - (unsigned long) timeout in seconds
		//      output      - (BSTR*) output data
		//
		// RETURN: none
		///////////////////////////////////////////////////////////////////////////////

		public void DisplayPinPad(string XMLData, int timeOut, out string output)
		{
			if (m_provider != null)
			{
				// Cleared first, so a stale answer from an earlier prompt cannot be returned.
				m_provider.m_strPinPadText = "";	// No data by default
				bool bEnabled = false;

				//remove all old widget
				m_provider.RemoveAllWidgets(true);

				//create temp widget needed for this quest.
				try
				{
					// Badly formed XML is reported to callers as an invalid value, not as an
					// XmlException.
					m_provider.LoadWidgetLayout(XMLData, true);
				}
				catch (System.Xml.XmlException)
				{
					throw new ePadException(HERROR.F_INVALIDVALUE);
				}
 
				// The event is cleared before waiting, so only a signal raised during this prompt
				// ends the wait.
				m_provider.m_ePinPad.Reset();

				//Get InkRegion
				InkRegion inkRgn = m_provider.SignaturePad.InkRegion;
				bEnabled = inkRgn.Enabled;
				//siganture is enabled, disable signature
				if(bEnabled)
				{
					// Inking is turned off while the PIN pad is shown. InkRegion is a value that
					// is read, changed and set back.
					inkRgn.Enabled = false;
					m_provider.SignaturePad.InkRegion = inkRgn;
				}

				//wait for a signal of completing or user cancals
				try
				{
					if (m_provider.m_ePinPad.WaitOne((timeOut != 0) ? timeOut * 1000 : -1, false))
					{
						m_provider.RemoveAllWidgets(false);

						//read response from manager. such as "HELLO_K" click "HELLO" or "CANCEL"
						output = m_provider.m_strPinPadText;

						System.Diagnostics.Debug.WriteLine("PinPad return " + output);
					}
					else
					{
						m_provider.RemoveAllWidgets(false);
						// On a timeout the exception is thrown once inking is turned back on below.
						throw new ePadException(HERROR.F_TIMEOUT);
					}
				}
				finally
				{
					//enable signature again
					if(bEnabled)
					{
						inkRgn.Enabled = true;
						m_provider.SignaturePad.InkRegion = inkRgn;
					}

					// The event is left signaled after the prompt ends.
					m_provider.m_ePinPad.Set();
				}
				System.Threading.Thread.Sleep(10);
			}
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}

		#region 300s new api
		public void DisplayPinPadEx(string XMLData, int timeOut, out string output, out int result)
		{
			if (m_provider != null)
			{
				m_provider.m_strPinPadText = "";	// No data by default
				bool bEnabled = false;

				//remove all old widget
				m_provider.RemoveAllWidgets(true);


				//create temp widget needed for this quest.
				try
				{
					m_provider.LoadWidgetLayout(XMLData, true);
				}
				catch (System.Xml.XmlException)
				{
					throw new ePadException(HERROR.F_INVALIDVALUE);
				}
 
				m_provider.m_ePinPad.Reset();

				//Get InkRegion
				InkRegion inkRgn = m_provider.SignaturePad.InkRegion;
				bEnabled = inkRgn.Enabled;
				//siganture is enabled, disable signature
				if(bEnabled)
				{
					inkRgn.Enabled = false;
					m_provider.SignaturePad.InkRegion = inkRgn;
				}

				//wait for a signal of completing or user cancals
				if (m_provider.m_ePinPad.WaitOne((timeOut != 0) ? timeOut * 1000 : -1, false))
				{
					//read response from manager. such as "HELLO_K" click "HELLO" or "CANCEL"
					output = m_provider.m_strPinPadText;
					System.Diagnostics.Debug.WriteLine("PinPad return " + output);
					result = 1;
				}
				else
				{
					// Unlike DisplayPinPad, a timeout is returned as a result code, and the
					// widgets are removed and inking restored on both paths.
					output = "PinPad timeout";
					// HERROR values can be outside the int range, so unchecked lets the bits carry
					// through.
					result = unchecked((int)HERROR.F_TIMEOUT);
				}

				m_provider.RemoveAllWidgets(false);

 				//enable signature again
				if(bEnabled)
				{
					inkRgn.Enabled = true;
					m_provider.SignaturePad.InkRegion = inkRgn;
				}
 
				m_provider.m_ePinPad.Set();
				System.Threading.Thread.Sleep(10);
			}
			else
				throw new ePadException(HERROR.F_INTERNAL_ERROR);
		}


		// Description:
		//		Create a widget at the specified screen position.
		// Parameters:
		//		info  - A structure containing information about the widget to be created.
		///////////////////////////////////	
		public void UniCreateWidget(WidgetInfo info)
		{
			ePadVisionUSB_IO.WidgetReport	w_rpt = new ePadVisionUSB_IO.WidgetReport();
			byte[]	rawData;

			// The ID must be 1..200, the width 40..480 and the height 20..272; anything else
			// throws before a report is built.
			if (info.WidgetID > ePadVisionUSB_IO.Const.MAX_WIDGET_ID|| info.WidgetID < ePadVisionUSB_IO.Const.MIN_WIDGET_ID
				|| info.Width > ePadVisionUSB_IO.Const.MAX_WIDGET_WIDTH || info.Width < ePadVisionUSB_IO.Const.MIN_WIDGET_WIDTH
				|| info.Height > ePadVisionUSB_IO.Const.MAX_WIDGET_HEIGHT || info.Height < ePadVisionUSB_IO.Const.MIN_WIDGET_HEIGHT)
			{
				throw new ePadException(HERROR.F_INVALIDVALUE);
			}

			w_rpt.reportID = 30;
			w_rpt.data.widgetID = info.WidgetID;
			w_rpt.data.widgetType = info.WidgetType;
			w_rpt.data.fontID = info.FontID;
			w_rpt.data.bgColor.alpha = info.BgColor.Alpha;
			w_rpt.data.bgColor.blue = info.BgColor.Blue;
			w_rpt.data.bgColor.green = info.BgColor.Green;
			w_rpt.data.bgColor.red = info.BgColor.Red;
			w_rpt.data.fgColor.alpha = info.FgColor.Alpha;
			w_rpt.data.fgColor.blue = info.FgColor.Blue;
			w_rpt.data.fgColor.green = info.FgColor.Green;
			w_rpt.data.fgColor.red = info.FgColor.Red;
			// Left and Top are cast to UInt16, so negative positions wrap around.
			w_rpt.data.orgPoint.x = (UInt16)info.Left;
			w_rpt.data.orgPoint.y = (UInt16)info.Top;
			w_rpt.data.width = (UInt16)info.Width;
			w_rpt.data.height = (UInt16)info.Height;
			w_rpt.data.effect = (byte)info.Effect;
			w_rpt.data.groupID = info.GroupID;
			// Text encoding index 1 goes with the UTF-8 bytes written below.
			w_rpt.data.encodeIndex = 1;
			
			rawData = Helper.ObjectToRawData(w_rpt);

			if (info.Text != null)
			{
				//max count
				int	bufLen = ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE;

				UTF8Encoding utf8Encoding = new UTF8Encoding();	
				Byte[] textBuf = utf8Encoding.GetBytes(info.Text);

				// The UTF-8 text is cut at 960 bytes, which can split a multibyte character. The
				// text starts at report offset 25.
				if (textBuf.Length < bufLen)
					bufLen = textBuf.Length;

				for (int i=0;i<bufLen;i++)
				{
					rawData[25 + i] = textBuf[i];
				}
			}

			m_provider.SetFeature(rawData);
		}

		// Description:
		//		Change the widget text.
		// Parameters:
		//		widgetID	    - Widget handle.
		//		text	        - Text to assign to the widget.
		///////////////////////////////////
		public void UniSetWidgetText(byte widgetID, string text)
		{
			// Uses the same 1..200 ID range as UniCreateWidget; a null text is rejected as well.
			if (widgetID > ePadVisionUSB_IO.Const.MAX_WIDGET_ID || widgetID < ePadVisionUSB_IO.Const.MIN_WIDGET_ID )
				throw new ePadException(HERROR.F_INVALIDVALUE);

			//length
			if (text != null)
			{
				//max count
				int	bufLen = ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE;

				ePadVisionUSB_IO.WidgetTextReport	txtRpt = new ePadVisionUSB_IO.WidgetTextReport();
				txtRpt.reportID = 31;
				txtRpt.data.wID = widgetID;
				txtRpt.data.dataType = 1;
				byte[]	rawData = Helper.ObjectToRawData(txtRpt);

				UTF8Encoding utf8Encoding = new UTF8Encoding();	
				Byte[] textBuf = utf8Encoding.GetBytes(text);

				if (textBuf.Length < bufLen)
					bufLen = textBuf.Length;

				for (int i=0;i<bufLen;i++)
				{
					// The text starts right after the 3-byte header (report ID, wID, dataType) and
					// is capped at 960 bytes.
					rawData[3+i] = textBuf[i];
				}
	
				m_provider.SetFeature(rawData);
			}
			else
				throw new ePadException(HERROR.F_INVALIDVALUE);
		}

		#endregion

		#endregion 

	}//class widgets

}//namespace Garvoria.ePad.ePadVision
