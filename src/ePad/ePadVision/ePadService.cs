/*
 * Sends SIF font files to an ePad device and manages its fonts through HID feature reports that go
 * through an ePadVision provider, and reads the device's RAM and flash font tables back as
 * COM-visible FontList collections of FontEntry. A download checks the file and its header, then
 * announces the file with an open-file report that carries usage, length, font id and name. It
 * then streams the contents in write reports, ends with a zero-length report and, for a flash
 * target with an id of 200 to 224, follows with a create request. Deletion and creation reuse the
 * same open-file report with other usage codes. IOHelper declares native USB I/O entry points, and
 * DeviceGeneralInfo holds a product id and report length; defining DEBUG here keeps the
 * Debug.WriteLine traces compiled in.
 */
#define DEBUG

using System;
using System.Runtime.InteropServices;
using System.Management;		// need reference System.Management.dll
using System.IO;
using System.Collections.Generic;
using Garvoria.ePad.ePadCore;
using System.Diagnostics;
using System.Threading;			// Mutex
namespace Garvoria.ePad.ePadVision {
#region Classes
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("B5102CAE-EBF5-4edb-BB45-61C3984E8408")]
	public class SIFonts : ISIFont {
		/// <summary>
		/// Every report goes through this provider. It is null only after the parameterless
		/// constructor, so any method that uses it then throws NullReferenceException.
		/// </summary>
		ePadVision m_provider;

		SIFonts() {
			m_provider = null;
		}

		/// <summary>
		/// Binds the font operations to the provider whose SetFeature and GetFeature carry the
		/// reports and whose free-space properties limit downloads and creates.
		/// </summary>
		internal SIFonts(ePadVision provider) {
			m_provider = provider;
		}

		/// <summary>
		/// Empties the device's font RAM with one report that carries only the report id. Only
		/// source 2 is accepted, anything else throws F_INVALIDVALUE; otherwise it returns true.
		/// </summary>
		private bool PurgeSIFFonts(byte source) {
			if (source != 2 /*INT_FONTSRAM*/) {
				throw new ePadException (HERROR.F_INVALIDVALUE);
			}
			byte[] sendBuf;
			ePadVisionUSB_IO.PurgeFontsReport purgeRpt = new ePadVisionUSB_IO.PurgeFontsReport();
			purgeRpt.reportID = 0x25;	// RID_IE_FONTSRAMPURGE	

			sendBuf = Helper.ObjectToRawData(purgeRpt);
			m_provider.SetFeature(sendBuf);	//send command

			return true;
		}

		/// <summary>
		/// Destination 1 writes to flash, 2 to RAM, and RAM needs a font id of 200 to 224. Errors:
		/// F_INVALIDVALUE for bad arguments, F_SIF_NOTFOUND when the file won't open, F_STORAGEFULL
		/// when it is too big, F_SIF_ERROR for a long name or bad header.
		/// </summary>
		public void DownloadSIF(string SIFfile, 
									byte fontId,
									byte destination) {
			if (destination != 1 /* INT_FONTSFLASH */ && destination != 2 /* INT_FONTSRAM */) {
				throw new ePadException (HERROR.F_INVALIDVALUE);
			}
			if (destination == 2 /* INT_FONTSRAM */) {
				//check the fontId is between 200 to 224
				if (fontId < 200 || fontId > 224) {
                    throw new ePadException(HERROR.F_INVALIDVALUE);
				}
			}
			int index = 0;
			FileStream fs;
			try {
				// Any exception while opening, not only a missing file, becomes F_SIF_NOTFOUND.
				fs = new FileStream(SIFfile, FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch {
				throw new ePadException (HERROR.F_SIF_NOTFOUND);
			}
			if (destination == 1 /* INT_FONTSFLASH */) {
				// The free-space property is multiplied by 1024 before the comparison with the
				// byte length, so a value of 64 allows up to 65536 bytes. Each error path closes
				// the stream before throwing.
				if (fs.Length > m_provider.AvailableStorageSpace * 1024) {	//file size is larger than available sapce
					fs.Close();
					throw new ePadException (HERROR.F_STORAGEFULL);
				}
			} else if (destination == 2 /* INT_FONTSRAM */) {
				if (fs.Length > m_provider.AvailableRAMSpace * 1024) {	//file size is larger than available sapce
					fs.Close();
					throw new ePadException (HERROR.F_STORAGEFULL);
				}
			}
			//check the sif filename should be less than or equal 32 bytes
			//else the ePad might crush
			string filename = Path.GetFileNameWithoutExtension(SIFfile);
			// Counts characters of the name without folder or extension, e.g. "C:\f\Arial12.sif"
			// gives "Arial12", 7 characters; the name is later sent as ASCII.
			if (filename.Length > 32) {
				fs.Close();
				throw new ePadException (HERROR.F_SIF_ERROR);
			}

			BinaryReader reader = new BinaryReader(fs);
			SIFsupport.GUI_SI_Font siff;
			// Reads the fixed-size header struct from the start of the file, which moves the
			// stream past it; the rewind below undoes this.
			siff = SIFsupport.ByteToType<SIFsupport.GUI_SI_Font>(reader);
			index += Marshal.SizeOf(typeof(SIFsupport.GUI_SI_Font));
			//here we perform some checking and do some swap.
			if( siff.ID != 0x50495547 ||
				fs.Length <= 0 ||
				siff.Baseline == 0 || siff.Baseline == 4095/*or 0xfff*/ ||
				siff.NumAreas == 4095/*or 0xfff*/ ||
				siff.LHeight == 0 || siff.LHeight == 65535 ||
				siff.CHeight == 0 || siff.CHeight == 65535) {
					// Reached when the magic ID differs or a field holds 0 or its all-ones value
					// (0xFFF for Baseline, 0xFFF for NumAreas, 0xFFFF for the heights); the header
					// is traced, the stream closed and F_SIF_ERROR thrown.
					Debug.WriteLine (string.Format("SIBFheader:ID={0:X}, YSize={1:X}, YDist={2:X}, BaseLine={3:X}, LHeight={4:X}, CHeight={5:X}, NumArea:{6}", siff.ID, siff.YSize, siff.YDist, siff.Baseline, siff.LHeight, siff.CHeight, siff.NumAreas));
					fs.Close();
					throw new ePadException (HERROR.F_SIF_ERROR);
				}
			int filesize = (int)fs.Length;
			byte[] fromfile = new byte[filesize];
			//reset the starting position of the file stream
			//to read the entire file
			fs.Position = 0;
			// The whole file, header included, is buffered and sent; the header read above only
			// validated it.
			fromfile = reader.ReadBytes(filesize);
			fs.Close();

			byte[] sendBuf;
			// The serialized FontFileInfo gets the ASCII name written from byte 7 onward, and that
			// block is copied into the report from byte 1, after the report id in byte 0.
			ePadVisionUSB_IO.OpenFontFileReport openReqRpt = new ePadVisionUSB_IO.OpenFontFileReport();
			ePadVisionUSB_IO.FontFileInfo ffi = new ePadVisionUSB_IO.FontFileInfo();
			openReqRpt.reportID = 0x29;	// RID_IE_FILENAME

			if (destination == 1 /* INT_FONTSFLASH */) {
				ffi.fileUsage = (byte)ePadVisionUSB_IO.FILE_USAGE.FONT_SIF_WRITE;
			} else if (destination == 2 /* INT_FONTSRAM */) {
				ffi.fileUsage = (byte)ePadVisionUSB_IO.FILE_USAGE.FONT_SIF_RAM;
			}
			ffi.fileLength = (uint)filesize;
			ffi.fontId = fontId;
			byte[] stringBytes = System.Text.Encoding.ASCII.GetBytes (filename);
			// ASCII encoding gives one byte per character, so the 32-character check keeps this
			// length within 32.
			ffi.fileNameLen = (byte)stringBytes.Length;
			sendBuf = Helper.ObjectToRawData(ffi);
			for (int i = 0; i < stringBytes.Length; i++) {
				sendBuf[i+7] = stringBytes[i];
			}

			byte[] global = Helper.ObjectToRawData(openReqRpt);
			for (int i = 0; i < sendBuf.Length; i++) {
				global[i+1] = sendBuf[i];
			}
			// The data reports that follow carry no name or font id; this report gives the device
			// the target, length and name first.
			m_provider.SetFeature(global);	//send command
			Debug.WriteLine ("SIF file size = " + ffi.fileLength);

			ePadVisionUSB_IO.WriteFileReport writeReq = new ePadVisionUSB_IO.WriteFileReport();
			// The write report id follows the destination, matching the usage code chosen for the
			// open-file report.
			if (destination == 1 /* INT_FONTSFLASH */) {
				writeReq.reportID = 0x2a;		// RID_IE_WRITE
			} else if (destination == 2 /* INT_FONTSRAM */) {
				writeReq.reportID = 0x26;		// RID_IE_FONTSRAMBUFF 
			}
			int remains = filesize;
			// The first count is the whole file when it is no larger than MAX_REPORT_DATA_SIZE,
			// otherwise that maximum.
			writeReq.data.wDataBytes = (ushort)(remains > ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE ? ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE : remains);
			sendBuf = Helper.ObjectToRawData(writeReq);
			//write report
			 ulong totalsum = 0;
			index = 0;
			// Bytes 0 to 2 of each write report hold the report id and the two-byte count, so file
			// data starts at byte 3; a report is full once byte 962 is filled, giving 960 data
			// bytes.
			int nStep = 3;
			// Example, 1000-byte file with counts under the maximum: index 959 fills byte 962 and
			// 960 bytes go out; remains is 41 there, so the next count is 40; indexes 960 to 999
			// fill bytes 3 to 42, and the last-byte branch sends those 40, then the zero-length
			// report.
			while (index < filesize) {
				sendBuf[nStep] = fromfile[index];
				totalsum += sendBuf[nStep];
				if (nStep >= 962 /*960+3 [0],[1],[2] are 3 bytes*/ 
					|| remains <= 0) {
					Debug.WriteLine("Send a rawData, length = " + writeReq.data.wDataBytes + 
						", remains=" + remains + 
						",totalsum=" + totalsum);
					m_provider.SetFeature(sendBuf);
					if (remains > 0) {
						// Set to 2 because the increment at the bottom of the loop brings it to 3
						// for the next byte.
						nStep = 2;
						// remains still counts the byte just sent, hence remains-1 for the final
						// partial chunk.
						writeReq.data.wDataBytes = (ushort)(remains > ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE ? ePadVisionUSB_IO.Const.MAX_REPORT_DATA_SIZE : (remains-1));
						// Reserializing writes the new count into the header; the following bytes
						// then overwrite the data area from byte 3.
						sendBuf = Helper.ObjectToRawData(writeReq);
					}
				}
				// The last byte of the file flushes whatever partial chunk is pending, then sends
				// the zero-length report. If the file size is an exact multiple of 960, the full
				// chunk has just been sent and no data is pending, so only the zero-length report
				// follows.
				if (index + 1 == filesize) {
					Debug.WriteLine("Send last one rawData, length = " + writeReq.data.wDataBytes + 
						", remains=" + remains + 
						",nStep = " + nStep +
						",totalsum=" + totalsum);
					if (writeReq.data.wDataBytes != 0) {
						m_provider.SetFeature(sendBuf);
					}
					writeReq.data.wDataBytes = (0);
					Debug.WriteLine("Send zero length = " + writeReq.data.wDataBytes + 
						" pkt to device,totalsum=" + totalsum);
					sendBuf = Helper.ObjectToRawData(writeReq);
					m_provider.SetFeature(sendBuf);
					// totalsum only feeds the traces.
					totalsum = 0; //reset for next using of multiple checksums
				}
				index++;
				nStep++;
				remains--;
			}
			//build create SIF to id={200--224=0xC8--0xE0} 
			if( destination == 1 /* INT_FONTSFLASH */ &&
				fontId >= 200 && fontId <= 224) {
				Debug.WriteLine("CreateSIF from  " + destination +
					", fontId=" + fontId);
				// CreateSIF reopens the file and checks it against RAM space, so it can still
				// throw after all data reports have been sent.
				CreateSIF(SIFfile, fontId, destination);
			}
		}

		/// <summary>
		/// For RAM the name is ignored and the whole font RAM is purged; for flash a delete request
		/// names the file. Returns true or throws.
		/// </summary>
		public bool DeleteSIF(string SIFfile,
									 byte source) {
			if (source != 1 /* INT_FONTSFLASH */ && source != 2 /* INT_FONTSRAM */) {
				throw new ePadException (HERROR.F_INVALIDVALUE);
			}

			if (source == 2 /* INT_FONTSRAM */) {
				PurgeSIFFonts(source);
			} else {
				string filename;
				//check the sif filename should be less than or equal 32 bytes
				//else the ePad might crush
				if (SIFfile != null) {
					filename = Path.GetFileNameWithoutExtension(SIFfile);
					if (filename.Length > 32) {
						Debug.WriteLine ("invalid filename " + filename + 
							" greater than 32 bytes");
						throw new ePadException (HERROR.F_SIF_ERROR);
					}
				} else {
					Debug.WriteLine ("invalid filename can not be null!!");
					throw new ePadException (HERROR.F_SIF_ERROR);
				}

				byte[] sendBuf;
				ePadVisionUSB_IO.OpenFontFileReport openReqRpt = new ePadVisionUSB_IO.OpenFontFileReport();
				ePadVisionUSB_IO.FontFileInfo ffi = new ePadVisionUSB_IO.FontFileInfo();
				openReqRpt.reportID = 0x29;	// RID_IE_FILENAME

				if (source == 1 /* INT_FONTSFLASH */) {
					ffi.fileUsage = (byte)ePadVisionUSB_IO.FILE_USAGE.FONT_SIF_DELETE;
				}
				// A delete request carries only usage and name; length and font id are sent as
				// zero.
				ffi.fileLength = 0;
				ffi.fontId = 0;
				byte[] stringBytes = System.Text.Encoding.ASCII.GetBytes (filename);
				ffi.fileNameLen = (byte)stringBytes.Length;
				sendBuf = Helper.ObjectToRawData(ffi);
				for (int i = 0; i < stringBytes.Length; i++) {
					sendBuf[i+7] = stringBytes[i];
				}

				byte[] global = Helper.ObjectToRawData(openReqRpt);
				for (int i = 0; i < sendBuf.Length; i++) {
					global[i+1] = sendBuf[i];
				}
				m_provider.SetFeature(global);	//send command
			}
			return true;
		}

		/// <summary>
		/// Accepts only source 1 and ids 200 to 224. The file must open and fit in RAM space, yet
		/// only the name and id are sent, with length 0.
		/// </summary>
		public bool CreateSIF(string SIFfile,
									 byte fontId,	//0-200~224
									 byte source) {
			if (source != 1 /* INT_FONTSFLASH */) {
				throw new ePadException (HERROR.F_INVALIDVALUE);
			}
			if (fontId < 200 || fontId > 224) {
				throw new ePadException (HERROR.F_INVALIDVALUE);
			}
			string filename;
			//check the sif filename should be less than or equal 32 bytes
			//else the ePad might crush
			filename = Path.GetFileNameWithoutExtension(SIFfile);
			if (filename.Length > 32) {
				Debug.WriteLine ("invalid filename " + filename + 
					" greater than 32 bytes");
				throw new ePadException (HERROR.F_SIF_ERROR);
			}
			FileStream fs;
			try {
				fs = new FileStream(SIFfile, FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch {
				throw new ePadException (HERROR.F_SIF_NOTFOUND);
			}
			if (fs.Length > m_provider.AvailableRAMSpace * 1024) {	//file size is larger than available sapce
				fs.Close();
				throw new ePadException (HERROR.F_STORAGEFULL);
			}
			// The stream serves only for the existence and size checks.
			fs.Close();

			byte[] sendBuf;
			ePadVisionUSB_IO.OpenFontFileReport openReqRpt = new ePadVisionUSB_IO.OpenFontFileReport();
			ePadVisionUSB_IO.FontFileInfo ffi = new ePadVisionUSB_IO.FontFileInfo();
			openReqRpt.reportID = 0x29;	// RID_IE_FILENAME

			ffi.fileUsage = (byte)ePadVisionUSB_IO.FILE_USAGE.FONT_SIF_CREATE;
			ffi.fileLength = 0;

			ffi.fontId = fontId;

			byte[] stringBytes = System.Text.Encoding.ASCII.GetBytes (filename);
			ffi.fileNameLen = (byte)stringBytes.Length;
			sendBuf = Helper.ObjectToRawData(ffi);
			for (int i = 0; i < stringBytes.Length; i++) {
				sendBuf[i+7] = stringBytes[i];
			}

			byte[] global = Helper.ObjectToRawData(openReqRpt);
			for (int i = 0; i < sendBuf.Length; i++) {
				global[i+1] = sendBuf[i];
			}
			m_provider.SetFeature(global);	//send command
			return true;
		}

		/// <summary>
		/// Reverses byte order, e.g. 0x11223344 becomes 0x44332211. The table readers apply it to
		/// each font size they read from the device.
		/// </summary>
		internal static uint SwapUInt(uint source) {
			uint Byte0 = (source & 0xff) << 24;	//MSB to LSB
			uint Byte1 = (source & 0xff00) << 8;
			uint Byte2 = (source & 0xff0000) >> 8;
			uint Byte3 = (source & 0xff000000) >> 24;	//LSB to MSB
			return (Byte0 | Byte1 | Byte2 | Byte3);
		}

		/// <summary>
		/// One GetFeature request returns the RAM table. info[1] holds how many fonts to collect;
		/// fixed-size FontsTable entries follow from byte 4, with at most 25 slots read.
		/// </summary>
		public unsafe FontList GetFontListFromRAM {
			get {
				FontList fontList = new FontList();
				ePadVisionUSB_IO.FontsInfoReport rpt = new ePadVisionUSB_IO.FontsInfoReport();
			    byte[] reportBuffer 
					= new byte[Marshal.SizeOf(rpt)];

				rpt.reportID = 0x24;			//RID_IE_FONTSRAMGET 
				reportBuffer = Helper.ObjectToRawData(rpt);
				// The report id in byte 0 selects the feature report, and the device's reply is
				// read from reportBuffer after the call.
				m_provider.GetFeature (reportBuffer);

				rpt = (ePadVisionUSB_IO.FontsInfoReport)Helper.RawDataToObject(ref reportBuffer, typeof(ePadVisionUSB_IO.FontsInfoReport));
				ePadVisionUSB_IO.FontsTable fontsTable = new ePadVisionUSB_IO.FontsTable();
				byte[] oneEntry = new byte[Marshal.SizeOf(fontsTable)];
				int start = 4;
				int valid_ram_fonts = 0;
				int max_fonts_in_ram = rpt.info[1];
				// Slot i begins at 4 plus i times the entry size, e.g. slot 2 at 4 + 2 * size.
				for(int i = 0; i < 25; i++) {
					if (i != 0) {
						start += oneEntry.Length;
					}
					for (int j = 0; j < oneEntry.Length; j++) {
						oneEntry[j] = rpt.info[start + j];
					}
					fontsTable = (ePadVisionUSB_IO.FontsTable)Helper.RawDataToObject(ref oneEntry, typeof(ePadVisionUSB_IO.FontsTable));
					// A slot with both id and name length zero is treated as empty.
					if (fontsTable.fontId == 0 && fontsTable.fontNameLen == 0) {
						continue;
					} else {
						// The size arrives in reverse byte order and is swapped before use.
						fontsTable.fontSize = (int)(SwapUInt((uint)fontsTable.fontSize));
						Debug.WriteLine(string.Format("ramtable : id ={0}, Size={1:x},{2}", fontsTable.fontId, fontsTable.fontSize ,fontsTable.fontSize));
						byte[] nameBuffer = new byte[fontsTable.fontNameLen];
						for (int nameBufferIndex = 0; nameBufferIndex < fontsTable.fontNameLen; nameBufferIndex++) {
							nameBuffer[nameBufferIndex] = fontsTable.fontName[nameBufferIndex];
						}
				
						Debug.WriteLine ("name = " + System.Text.Encoding.ASCII.GetString (nameBuffer));
						FontEntry entry = new FontEntry(fontsTable.fontId,
								System.Text.Encoding.ASCII.GetString (nameBuffer),
								fontsTable.fontSize);
						fontList.Add(entry);
						valid_ram_fonts += 1;
						// Stops once the count from info[1] is reached; with a count of 0 this
						// never matches, so all 25 slots are read.
						if (valid_ram_fonts == max_fonts_in_ram) break;
					}
				}
				return fontList;
			}
		}

		/// <summary>
		/// Same layout as the RAM list with another report id. Here a slot counts as empty when its
		/// size is zero, and each entry's id is its slot index, not the stored fontId.
		/// </summary>
		public unsafe FontList GetFontListFromFlash {
			get {
				FontList fontList = new FontList();
				ePadVisionUSB_IO.FontsInfoReport rpt = new ePadVisionUSB_IO.FontsInfoReport();
			    byte[] reportBuffer 
					= new byte[Marshal.SizeOf(rpt)];

				rpt.reportID = 0x2b;			//RID_IE_FONTSGET 
				reportBuffer = Helper.ObjectToRawData(rpt);
				m_provider.GetFeature (reportBuffer);
				rpt = (ePadVisionUSB_IO.FontsInfoReport)Helper.RawDataToObject(ref reportBuffer, typeof(ePadVisionUSB_IO.FontsInfoReport));
				ePadVisionUSB_IO.FontsTable fontsTable = new ePadVisionUSB_IO.FontsTable();
				byte[] oneEntry = new byte[Marshal.SizeOf(fontsTable)];
				int start = 4;
				int valid_flash_fonts = 0;
				int max_fonts_in_flash = rpt.info[1];

				for(int i = 0; i < 25; i++) {
					if (i != 0) {
						start += oneEntry.Length;
					}
					for (int j = 0; j < oneEntry.Length; j++) {
						oneEntry[j] = rpt.info[start + j];
					}
					fontsTable = (ePadVisionUSB_IO.FontsTable)Helper.RawDataToObject(ref oneEntry, typeof(ePadVisionUSB_IO.FontsTable));
					if (fontsTable.fontSize == 0) {
						continue;
					} else {
						fontsTable.fontSize = (int)(SwapUInt((uint)fontsTable.fontSize));
						byte[] nameBuffer = new byte[fontsTable.fontNameLen];
						for (int nameBufferIndex = 0; nameBufferIndex < fontsTable.fontNameLen; nameBufferIndex++) {
							Debug.WriteLine("kk = " + nameBufferIndex + 
								" flashfonts.fontName[kk] = " + 
					 fontsTable.fontName[nameBufferIndex]);
							nameBuffer[nameBufferIndex] = fontsTable.fontName[nameBufferIndex];
							// Copying stops after the first zero byte, which is itself copied; the
							// rest of the buffer stays zero, so the decoded name still has
							// fontNameLen characters, NULs included.
							if (fontsTable.fontName[nameBufferIndex] == 0x00) {
								break;
							}
						}
						Debug.WriteLine ("name = (" + 
							System.Text.Encoding.ASCII.GetString (nameBuffer) + 
							"), len=" + fontsTable.fontNameLen);
						Debug.WriteLine(string.Format("flashtable : index ={0}, Size={1:x},{2}", i, fontsTable.fontSize ,fontsTable.fontSize));
						FontEntry entry = new FontEntry((byte)i,
							System.Text.Encoding.ASCII.GetString (nameBuffer), 
							fontsTable.fontSize);
						fontList.Add(entry);
						valid_flash_fonts += 1;
						if (valid_flash_fonts == max_fonts_in_flash) break;
					}
				}
				return fontList;
			}
		}
	}

	/// <summary>
	/// Read-only COM-visible record of one font as built by the table readers: id, name and the
	/// already byte-swapped size.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("4CBDFC67-B008-4761-8CD9-54C2C663B88C")]
	[ComVisible(true)]
	public class FontEntry : IFontEntry {
		public 
		FontEntry(byte id, string name, int size) {
			m_id = id;
			m_name = name;
			m_size = size;
		}
		public 
		byte id{
			get{
				return m_id;
			}
		}
		public 
		string name{
			get{
				return m_name;
			}
		}
		public 
		int size{
			get{
				return m_size;
			}
		}
		private 
		byte m_id;
		private 
		string m_name;
		private 
		int m_size;
	};

	/// <summary>
	/// A List of FontEntry exposed to COM through IFontList; each interface member forwards to the
	/// list, and Get throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
	/// </summary>
	[Guid("05C548CF-370B-4fdc-BB66-B0701DDAE6CE")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class FontList : List<FontEntry>, IFontList {
		/// <summary>
		/// Explicit implementations: COM clients reach these through IFontList, while .NET callers
		/// use the List members directly.
		/// </summary>
		int IFontList.Count {
			get {
				return this.Count;
			}
		}

		void IFontList.Add(FontEntry obj) {
			this.Add(obj);
		}

		void IFontList.Remove(FontEntry obj) {
			this.Remove(obj);
		}

		FontEntry IFontList.Get(int index) {
			return this[index];
		}
	}
#endregion
}

namespace Garvoria.ePad {
#region IOHelper
	/// <summary>
	/// P/Invoke bindings to ieusb_iodll.dll. The ThisCall entry points are decorated C++ member
	/// names and take the native object pointer as their first argument, USBIOptr; BOOLEAN results
	/// are marshalled as one byte via U1, BOOL parameters as int.
	/// </summary>
	internal class IOHelper {
		/// <summary>
		/// Returns the native object pointer that the member functions below take as USBIOptr;
		/// DeleteUSBIODLL takes the same pointer back.
		/// </summary>
		[DllImport( "ieusb_iodll.dll" )]
		public static extern System.IntPtr CreateUSBIODLL(string mutName);

		[DllImport( "ieusb_iodll.dll" )]
		public static extern void DeleteUSBIODLL(System.IntPtr obj);

		//UINT GetNumDevices(USHORT DEVICEPID,USHORT DEVICEVID,BOOL fExclusiveOpen);
		[DllImport("ieusb_iodll.dll",  
			 EntryPoint = "?GetNumDevices@Cieusb_iodll@@QAEKGGH@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		public static extern System.UInt32 GetNumDevices(System.IntPtr USBIOptr, 
			System.UInt16 DEVICEPID, 
			System.UInt16 DEVICEVID, 
			int fExclusiveOpen);		//BOOL

		//HANDLE OpenDevice(UINT iDeviceNum,USHORT DEVICEPID,USHORT DEVICEVID,BOOL fExclusiveOpen);
		[DllImport("ieusb_iodll.dll",  
			 EntryPoint = "?OpenDevice@Cieusb_iodll@@QAEPAXKGGH@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		public static extern System.IntPtr OpenDevice(System.IntPtr USBIOptr,
			System.UInt32 iDeviceNum,
			System.UInt16 DEVICEPID, 
			System.UInt16 DEVICEVID, 
			int fExclusiveOpen);		//BOOL

		//void CloseDevice(HANDLE hDevice);
		[DllImport("ieusb_iodll.dll", 
			 EntryPoint = "?CloseDevice@Cieusb_iodll@@QAEXPAX@Z", 
			 CallingConvention = CallingConvention.ThisCall )]
		public static extern void CloseDevice(System.IntPtr USBIOptr, 
			System.IntPtr hDevice);

		//BOOLEAN HidGetFWRevision(HANDLE hDevice,USHORT *p_bcdVersion);
		[DllImport("ieusb_iodll.dll", 
			 EntryPoint = "?GetFWRevision@Cieusb_iodll@@QAEEPAXPAG@Z", 
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool GetFWRevision( System.IntPtr USBIOptr,
			System.IntPtr hDevice, 
			out System.UInt32 p_bcdVersion);

		//BOOLEAN GetDataReportSize(HANDLE hDevice,DWORD *pInputReportlength,DWORD *pFeatureReportLength, DWORD *pOutputReportLength);
		[DllImport("ieusb_iodll.dll", 
			 EntryPoint = "?GetDataReportSize@Cieusb_iodll@@QAEEPAXPAK11@Z", 
			 CallingConvention = CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool GetDataReportSize(System.IntPtr USBIOptr,
			System.IntPtr hDevice, 
			out System.IntPtr pInputReportlength, 
			out System.IntPtr pFeatureReportLength, 
			out System.IntPtr pOutputReportLength);

		//BOOLEAN GetOverlappedResult(HANDLE hDevice, LPOVERLAPPED lpOverlapped, LPDWORD lpNumberOfBytesTransferred,BOOL bWait);
		[DllImport("ieusb_iodll.dll", 
			 EntryPoint = "?GetOverlappedResult@Cieusb_iodll@@QAEEPAXPAU_OVERLAPPED@@PAKH@Z", 
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool GetOverlappedResult(System.IntPtr USBIOptr,
			System.IntPtr hDevice, 
			ref System.Threading.NativeOverlapped lpOverlapped, 
			out System.UInt32 lpNumberOfBytesTransferred, 
			bool bWait );

		//BOOLEAN ReadFile(HANDLE hDevice, LPVOID lpBuffer, DWORD nNumberOfBytesToRead,LPDWORD lpNumberOfBytesRead, LPOVERLAPPED lpOverlapped);
		[DllImport("ieusb_iodll.dll", 
			 EntryPoint = "?ReadFile@Cieusb_iodll@@QAEEPAX0KPAKPAU_OVERLAPPED@@@Z", 
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool ReadFile(System.IntPtr USBIOptr,
			System.IntPtr hDevice, 
			System.IntPtr lpBuffer, 
			System.UInt32 nNumberOfBytesToRead, 
			out System.UInt32 NumberOfBytesRead, 
			[In] ref System.Threading.NativeOverlapped lpOverlapped );

		//DWORD GetTimeoutValue(HANDLE hDevice);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?GetTimeoutValue@Cieusb_iodll@@QAEKPAX@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		public static extern System.UInt32 GetTimeoutValue(System.IntPtr USBIOptr,
			System.IntPtr hDevice);

		// bool HidGetIndexedString(HANDLE hDevice,ULONG StringIndex,void *Buffer,UINT BufferLength);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?HidGetIndexedString@Cieusb_iodll@@QAEEPAXK0K@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool HidGetIndexedString(System.IntPtr USBIOptr,
			System.IntPtr hDevice,
			System.UInt32 StringIndex,
			System.IntPtr Buffer,
			System.UInt32 BufferLength);

		// bool HidGetFeature(HANDLE hDevice,void *ReportBuffer,ULONG ReportBufferLength);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?HidGetFeature@Cieusb_iodll@@QAEEPAX0K@Z",
			 CallingConvention = CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool HidGetFeature(System.IntPtr USBIOptr,
			System.IntPtr hDevice,
			byte[] ReportBuffer,
			System.UInt32 ReportBufferLength);

		// bool HidSetFeature(HANDLE hDevice,void *ReportBuffer,ULONG ReportBufferLength);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?HidSetFeature@Cieusb_iodll@@QAEEPAX0K@Z",
			 CallingConvention = CallingConvention.ThisCall)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool HidSetFeature(System.IntPtr USBIOptr,
			System.IntPtr hDevice,
			byte[] ReportBuffer,
			System.UInt32 ReportBufferLength);

		// bool GetVidPid(HANDLE hDevice,USHORT * pVID,USHORT *pPID);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?GetVidPid@Cieusb_iodll@@QAEEPAXPAG1@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool GetVidPid(System.IntPtr USBIOptr,
			System.IntPtr hDevice,
			out System.IntPtr pVID,
			out System.IntPtr pPID);

		// HANDLE GetHandle(HANDLE hDevice)
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?GetHandle@Cieusb_iodll@@QAEPAXPAX@Z",
			 CallingConvention = CallingConvention.ThisCall)]
		public static extern System.IntPtr GetHandle(System.IntPtr USBIOptr,
			 System.IntPtr hDevice);

		// BOOLEAN CancelIo(HANDLE hDevice);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?CancelIo@Cieusb_iodll@@QAEEPAX@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool CancelIo(System.IntPtr USBIOptr,
			System.IntPtr hDevice);

		// short GetIoMode(HANDLE hDevice);
		[DllImport("ieusb_iodll.dll",
			 EntryPoint = "?GetIoMode@Cieusb_iodll@@QAEFPAX@Z",
			 CallingConvention = CallingConvention.ThisCall )]
		public static extern short GetIoMode(System.IntPtr USBIOptr,
			System.IntPtr hDevice);				
	};
#endregion

	/// <summary>
	/// Holds a device's product id and input report length, both fixed at construction; the vendor
	/// id is a constant, not a stored value.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(false)]
	internal class DeviceGeneralInfo {
		int _pID;
		uint _rptLen;

		public int vID {
			get{
				return 0x4DF;	//can't read from the device
			}
		}

		public int pID {
			get {
				return _pID;
			}
		}

		public uint InRptLength {
			get {
				return _rptLen;
			}
		}

		public
		DeviceGeneralInfo(int pID, uint rptLen) {
			_pID = pID;
			_rptLen = rptLen;
		}

		/// <summary>
		/// The private parameterless constructor leaves both fields zero and stops outside code
		/// from creating an instance without a pID and report length.
		/// </summary>
		private
		DeviceGeneralInfo () {
		}
	}

}
