using System;
using System.Drawing;
using System.Threading;

namespace Garvoria.ePad.ePadVision
{
	//Calibration 
	class Calibration
	{
		#region private members

        //Prompt text for Calisbration
		private const string PROMPT_TEXT = "Press the center of the target firmly\n" + "with stylus.";
		/// <summary>
		/// Five targets are sampled, in the order center, top, bottom, left, right;
		/// ApplyCalibration needs all five.
		/// </summary>
		private const int SAMPLE_POINT_NUM = 5;
		/// <summary>
		/// Acceptance limit for the standard deviation of the held samples, in raw touch units,
		/// checked separately on X and Y.
		/// </summary>
		private const int ACCEPT_TOLERANCE = 5;
		// Max points to sample per target plus # of good samples
		private const int MAX_POINTS = 20;	
		/// <summary>
		/// Raw touch range is fixed in the constructor as 0..1023 on X and Y and 0..255 for
		/// pressure; Setup does not overwrite it.
		/// </summary>
		private ePadCore.DevicePadInfo _PadInfo;
		private LCDPixels _LCDPixels;
		
		// Target #0-4 - center, top, bottom, left, right
		private System.Drawing.Point[] LCD_Targets;		// theoretical LCD target coordinates
		/// <summary>
		/// Mean sample for each target converted to LCD pixels; this is the x side of the
		/// regression in ApplyCalibration.
		/// </summary>
		private System.Drawing.Point[] Cal_Point;
		private System.Drawing.Point[] ITO_Point;		// actual measured ito targets

		// reference to the provider
		private ePadVision m_provider;

        //store index when calibriating target point.(0-4)
        private int sampleIndex;

		//flag, change to another target
		private bool bChangeTarget;

        //number of raw ITO samples collected for the current target
        private int nPoints;

        //store touch points.
		private System.Drawing.Point[] testPoints;

		#endregion

		//if target has been changed, return true.
		//it is used for if we display target text
		public bool IsTargetChanged(){return bChangeTarget;}

		/// <summary>
		/// Number of samples currently held for the target, between 0 and MAX_POINTS.
		/// </summary>
		public int TestPointCount
		{
			get {return nPoints;}
		}

		#region Ctor
		/// <summary>
		/// Construct Calibration object
		/// </summary>
		public Calibration(ePadVision provider)
		{
			//Initialize Data
			nPoints = 0;
			sampleIndex = 0;
			testPoints = new System.Drawing.Point[MAX_POINTS];


			// LCD Max values
			_PadInfo.sigRange.XRange.Min = 0;
			_PadInfo.sigRange.XRange.Max = 1023;
			_PadInfo.sigRange.YRange.Min = 0;
			_PadInfo.sigRange.YRange.Max = 1023;
			_PadInfo.sigRange.PRange.Min = 0;
			_PadInfo.sigRange.PRange.Max = 255;

			// LCD Resolution
			_LCDPixels.XPixels = provider.LCDPixels.XPixels;
			_LCDPixels.YPixels = provider.LCDPixels.YPixels;

			m_provider = provider;

			LCD_Targets = new System.Drawing.Point[SAMPLE_POINT_NUM];
			Cal_Point = new Point[SAMPLE_POINT_NUM];
			ITO_Point = new Point[SAMPLE_POINT_NUM];

			bChangeTarget = false;
		}
		#endregion

		/// <summary>
		/// Sample process
		/// </summary>
		/// <returns>return # of sampled ponit</returns>
		public int ProcessSampleData(int x, int y, int p)
		{
			// Touch input and the calibration state are serialized on this instance.
			lock(this)
			{
				// Cleared on every call, so IsTargetChanged is true only right after the call that
				// accepted a target.
				bChangeTarget = false;

				// Samples with zero pressure, such as a pen lift, are ignored.
				if(p > 0)
				{
					bool bValid = false;
					int xDim = _PadInfo.sigRange.XRange.Max - _PadInfo.sigRange.XRange.Min + 1;
					int yDim = _PadInfo.sigRange.YRange.Max - _PadInfo.sigRange.YRange.Min + 1;

					// A sample counts only if it falls in the third of the surface that belongs to
					// the current target. With 1024 units a side, "center" means 341 < x < 682 and
					// the same for y.
					switch (sampleIndex)
					{
						case 0:
							bValid = (x < xDim*2/3) && (x > xDim/3) && (y < yDim*2/3) && (y > yDim/3);
							break;
						case 1:
							bValid = (x < xDim*2/3) && (x > xDim/3) && (y < yDim/3);
							break;
						case 2:
							bValid = (x < xDim*2/3) && (x > xDim/3) && (y > yDim*2/3);
							break;
						case 3:
							bValid = (x < xDim/3) && (y < yDim*2/3) && (y > yDim/3);
							break;
						case 4:
							bValid = (x > xDim*2/3) && (y < yDim*2/3) && (y > yDim/3);
							break;
					}

					if(bValid)
					{
						System.Drawing.Point pt = new System.Drawing.Point(x, y);
						// Nothing is judged until 19 samples are held; after that, each new sample
						// is judged again over the newest 20.
						if (AddPoint(ref pt))
						{
							// Both axes must be steady. The mean is kept only when the standard
							// deviation is under 5 raw units.
							if (DeviationX() < ACCEPT_TOLERANCE && DeviationY() < ACCEPT_TOLERANCE)
							{
								// Convert the mean sample to LCD pixel coordinates
								Cal_Point[sampleIndex].X = (int)(MeanX() * _LCDPixels.XPixels / (_PadInfo.sigRange.XRange.Max - _PadInfo.sigRange.XRange.Min + 1));
								Cal_Point[sampleIndex].Y = (int)(MeanY() * _LCDPixels.YPixels / (_PadInfo.sigRange.YRange.Max - _PadInfo.sigRange.YRange.Min + 1));

								ITO_Point[sampleIndex].X = (int)MeanX();
								ITO_Point[sampleIndex].Y = (int)MeanY();

								sampleIndex++;

								bChangeTarget = true;
								// After the fifth target no new target is drawn and the samples
								// are not cleared; sampleIndex stays at 5 and the caller goes on
								// to ApplyCalibration.
								if (sampleIndex < SAMPLE_POINT_NUM)
								{
									// The next target is drawn first, then the samples from the
									// previous target are cleared, so they do not mix into the new
									// mean.
									UpdateTarget();
									Reset();
								}
							}
						}
					}
				}
				return sampleIndex;
			}
		}

		/// <summary>
		/// Set calibartion parameter to device
		/// </summary>
		/// <param name="xGain">X-Gain</param>
		/// <param name="xOffset">X-Offset</param>
		/// <param name="yGain">Y-Gain</param>
		/// <param name="yOffset">Y-Offset</param>
		private bool SetCalibration(double xGain, double xOffset, double yGain, double yOffset)
		{
			bool	bResult = false;
			ePadVisionUSB_IO.SysCalReport	info = new ePadVisionUSB_IO.SysCalReport();
			
			info.reportID = 7;
			// The offset comes in LCD pixels and is changed back into raw touch units. For
			// example, 10 px * 1024 / 480 = 21. A negative offset wraps around when cast to
			// UInt16.
			info.data.sITOxOffset_inITOunits = (UInt16)(xOffset * (_PadInfo.sigRange.XRange.Max-_PadInfo.sigRange.XRange.Min + 1)/_LCDPixels.XPixels);
			info.data.sITOyOffset_inITOunits = (UInt16)(yOffset * (_PadInfo.sigRange.YRange.Max-_PadInfo.sigRange.YRange.Min + 1)/_LCDPixels.YPixels);
			// Gain is sent as a fixed-point fraction over 16384. For example, a gain of 1.05 is
			// sent as 17203/16384.
			info.data.xGain.sGainNumerator = (UInt16)(xGain*16384);
			info.data.xGain.sGainDivisor = 16384;
			info.data.yGain.sGainNumerator = (UInt16)(yGain*16384);
			info.data.yGain.sGainDivisor = 16384;

			byte[] buf = Helper.ObjectToRawData(info);

			try
			{
				// If SetFeature fails, the exception is caught here and the method returns false.
				m_provider.SetFeature(buf);
				bResult = true;
			}
			catch (Exception)
			{}
	
			return bResult;
		}

		/// <summary>
		/// Do this at the end of calibration.
		/// </summary>
		public bool ApplyCalibration()
		{
			bool	bResult = false;

			// Runs only after all five targets are accepted; before that it returns false and
			// sends nothing.
			if (sampleIndex >= SAMPLE_POINT_NUM)
			{
				// Least squares linear regression
				// Y = A + Bx where Y = Unknown target, x = Sampled(systematically off) target
				double A_x = 0, A_y = 0, B_x = 0, B_y = 0;
				double[] Sx = new double[2], Sy = new double[2], Sxy = new double[2], S2x = new double[2];

				Sx[0] = 0; Sx[1] = 0;
				Sy[0] = 0; Sy[1] = 0;
				Sxy[0] = 0; Sxy[1] = 0;
				S2x[0] = 0; S2x[1] = 0;

				for(int i=0; i<SAMPLE_POINT_NUM; i++)
				{
					Sx[0] += Cal_Point[i].X;	
					Sy[0] += LCD_Targets[i].X;
					Sxy[0] += LCD_Targets[i].X * Cal_Point[i].X; 
					S2x[0] += Cal_Point[i].X * Cal_Point[i].X;

					Sx[1] += Cal_Point[i].Y;	
					Sy[1] += LCD_Targets[i].Y;
					Sxy[1] += LCD_Targets[i].Y * Cal_Point[i].Y;
					S2x[1] += Cal_Point[i].Y * Cal_Point[i].Y;
				}

				// where SYSTEM EQUATION is:
				// A*n + B*Sx = Sy
				// A*Sx + B*S2x = Sxy
				// where n = 5

				// Solving for first A, B equation pair...    
				B_x = (SAMPLE_POINT_NUM * Sxy[0] - Sx[0] * Sy[0]) / (SAMPLE_POINT_NUM * S2x[0] - Sx[0] * Sx[0]);
				B_y = (SAMPLE_POINT_NUM * Sxy[1] - Sx[1] * Sy[1]) / (SAMPLE_POINT_NUM * S2x[1] - Sx[1] * Sx[1]);

				// The intercept is (sum of targets - slope * sum of samples) / n, so the fitted
				// line passes through the two means.
				A_x = (Sy[0] - B_x * Sx[0]) / SAMPLE_POINT_NUM;
				A_y = (Sy[1] - B_y * Sx[1]) / SAMPLE_POINT_NUM;

				bResult = SetCalibration(B_x, A_x, B_y, A_y);
			}

			return bResult;
		}
		
		/// <summary>
		/// prepare to calibrate.
		/// </summary>
		public bool Setup()
		{
			bool bResult = false;
			_ = m_provider.PadInfo;
			_LCDPixels = m_provider.LCDPixels;

			// These target pixel positions are fixed. Their spacing (center at 240,136, margins of
			// 40) matches a 480x272 display, whatever LCDPixels reports.
			LCD_Targets[0] = new Point(240, 136);	// Target #0, center			
			LCD_Targets[1] = new Point(240,  40);	// Target #1, top 
			LCD_Targets[2] = new Point(240, 232);	// Target #2, bottom
			LCD_Targets[3] = new Point( 40, 136);	// Target #3, left
			LCD_Targets[4] = new Point(440, 136);	// Target #4, right

			//reset device
			m_provider.Reset();
			// Gives the device time to settle after Reset before the mode change is sent.
			Thread.Sleep(200);

			//set calibration mode
			if(!m_provider.SetMode(ePadVisionUSB_IO.Mode_Code.MODE_CALIBRATION))
			{
				// Failing to enter calibration mode throws an exception instead of returning
				// false.
				throw new ePadCore.ePadException(ePadCore.HERROR.F_USBAPI_ERROR); 
			}

			// initial state
			sampleIndex = 0;	// Initialize so target 0 is displayed
			// sampleIndex has to be 0 before UpdateTarget, which reads LCD_Targets[sampleIndex].
			Reset();

			//display first target.
			UpdateTarget();

			bResult = true;

			return bResult;
		}

		/// <summary>
		/// Finalize 
		/// </summary>
		public bool Cleanup()
		{
			bool bResult= false;

			bResult = m_provider.SetMode(ePadVisionUSB_IO.Mode_Code.MODE_NORMAL);

			return bResult;
		}

		/// <summary>
		///  Update the target on the display. 
		/// </summary>
		public void UpdateTarget()
		{
			ePadVisionUSB_IO.LCD_Color	color = new ePadVisionUSB_IO.LCD_Color();
			ePadVisionUSB_IO.LCD_Point	pt = new ePadVisionUSB_IO.LCD_Point();
			byte[]	colorBuf;
			byte[]	rawData;

			//1. prompt calibration text
			ePadVisionUSB_IO.GraphicReport	graphicReport = new ePadVisionUSB_IO.GraphicReport();

			graphicReport.reportID = 19;
			graphicReport.data.type = ePadVisionUSB_IO.GraphicType.CAL_PROMPT_TEXT;
			graphicReport.data.DrawMode = 0x80;

			rawData = Helper.ObjectToRawData(graphicReport);

			color.red = 0xff;
			pt.x = 240;
			// The prompt is drawn near the top for the center target and at mid-height for the
			// others, so it does not cover the center target.
			pt.y = (UInt16)((sampleIndex == 0) ? 20 : 136);
			// The bytes after the 3-byte header are written straight in: the value 4, the color
			// from offset 4, the point from offset 8, then the text from offset 12 as one byte per
			// character.
			rawData[3] = 4;

			//color buf
			colorBuf = Helper.ObjectToRawData(color);
			for (int i=0;i<colorBuf.Length;i++)
			{rawData[4+i] = colorBuf[i];}

			//copy point
			colorBuf = Helper.ObjectToRawData(pt);
			for (int i=0;i<colorBuf.Length;i++)
			{rawData[8+i] = colorBuf[i];}

			//copy text
			for (int i=0;i<PROMPT_TEXT.Length;i++)
			{rawData[12+i] = (byte)PROMPT_TEXT[i];}

			m_provider.SetFeature(rawData);
			
			//2. draw target point
			graphicReport.data.type = ePadVisionUSB_IO.GraphicType.CAL_POINT;
			graphicReport.data.DrawMode = 0;

			//color
			color.red = 0;
			color.green = 0xff;
			color.blue = 0;

			//point
			pt.x = (UInt16)LCD_Targets[sampleIndex].X;
			pt.y= (UInt16)LCD_Targets[sampleIndex].Y;

			//color buff 
			colorBuf = Helper.ObjectToRawData(color);

			// The report is serialized again, so nothing from the prompt bytes carries over. In
			// this layout the color goes at offset 3 and the point at offset 7.
			rawData = Helper.ObjectToRawData(graphicReport);

			for (int i=0;i<colorBuf.Length;i++)
			{rawData[3+i] = colorBuf[i];}

			//copy point
			colorBuf = Helper.ObjectToRawData(pt);
			for (int i=0;i<colorBuf.Length;i++)
			{rawData[7+i] = colorBuf[i];}

			m_provider.SetFeature(rawData);
		}

		/// <summary>
		/// Add a point to the list of test points.
		///  Return true when we have enough points to check for a valid calibration.
		/// </summary>
		public bool AddPoint(ref System.Drawing.Point point)
		{
			// Add point to array, dropping any above max size
			// If more than MAX_POINTS points have been entered, drop the oldest
			try
			{
				// Shifts the array so the newest sample sits at index 0; the oldest falls off once
				// 20 are held.
				for(int i=MAX_POINTS - 1; i > 0; i--)
					testPoints[i] = testPoints[i-1];
			}
			catch (Exception)
			{
			}
			testPoints[0] = point;
			// The count stops at MAX_POINTS, while the shift keeps only the newest 20 samples.
			nPoints = (MAX_POINTS > nPoints) ? nPoints + 1 : MAX_POINTS; 
			//return true if we can test now
			return (19 <= nPoints);
		}

		/// <summary>
		///  Reset current testpiont 
		/// </summary>
		public void Reset()
		{
			nPoints = 0;
		}

		/// <summary>
		/// Return coordinate of target and # of test points
		/// </summary>
		public void GetIndexes(out int sampleTargetIndex, out int testPointIndex)
		{
			sampleTargetIndex = sampleIndex;
			testPointIndex = nPoints;
		}

		#region statisitc calculation
		public double MeanX()
		{
			double mean = 0;

			if (nPoints > 0)
			{
				for (int i = 0; i < nPoints; i++)
					mean += testPoints[i].X;

				mean /= nPoints;
			}
			return mean;
		}

		public double MeanY()
		{
			double mean = 0;
			
			if (nPoints > 0)
			{
				for (int i = 0; i < nPoints; i++)
					mean += testPoints[i].Y;

				mean /= nPoints;
			}
			return mean;
		}

		public double VarianceX()
		{
			double var = 0;

			if (nPoints > 0)
			{
				double mean = MeanX();

				for (int i = 0; i < nPoints; i++)
					var += System.Math.Pow(testPoints[i].X - mean, 2);

				// Population variance, meaning it divides by n and not n-1.
				var /= nPoints; 
			}
			return var;
		}

		public double VarianceY()
		{
			double var = 0;
			
			if (nPoints > 0)
			{
				double mean = MeanY();

				for (int i = 0; i < nPoints; i++)
					var += System.Math.Pow(testPoints[i].Y - mean, 2);

				var /= nPoints; 
			}
			return var;
		}
		#endregion

		#region standard deviation
		public double DeviationX()
		{
			double dev = VarianceX();
			
			// Variance is never negative, so the only case skipped is 0, where Sqrt would also
			// give 0.
			if (dev > 0)
				dev = System.Math.Sqrt(dev);

			return dev;
		}

		public double DeviationY()
		{
			double dev = VarianceY();
			
			if (dev > 0)
				dev = System.Math.Sqrt(dev);

			return dev;
		}
		#endregion

	};  // class Calibration

} // namespace Garvoria.ePad.ePadVision
