/*
 * Checks the shared pad's figures read at open, that calls fail while it is closed or for a device
 * index that does not exist, the reports sent for reboot and firmware upgrade, and that ReleaseMe
 * ends a second instance. Each test that closes or releases a device calls Reopen in finally, so
 * later tests in the "pad" collection find the device open at index 0 again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Garvoria.ePad.ePadCore;
using Garvoria.ePad.ePadVision;
using Xunit;

namespace ePadTests
{
    [Collection("pad")]
    public class DeviceTests
    {
        private readonly Pad pad;

        public DeviceTests(Pad pad)
        {
            this.pad = pad;
        }

        [Fact]
        public void OpenPadReadsItsFigures()
        {
            ePadVision vision = pad.Vision;
            // One device is present, and it was opened at index 0.
            Assert.Equal(1, vision.DeviceCount);
            Assert.Equal(0, vision.OpenedDeviceIndex);

            DeviceFWInfo fw = vision.FWInfo;
            Assert.Equal(0x0102, fw.BcdRevision);
            Assert.Equal(1234, fw.BuildNum);
            Assert.Equal(0x4DF, fw.Vid);
            Assert.Equal(0x38, fw.Pid);
            Assert.Equal("0123456789ABCDEF", vision.SerialNumber);
            // The GUID ends with the serial number's sixteen hex digits.
            Assert.Equal(new Guid("592883199f1f41b90123456789ABCDEF"), vision.SerialNumberGUID);

            DevicePadInfo info = vision.PadInfo;
            Assert.Equal(1023, info.sigRange.XRange.Max);
            Assert.Equal(1023, info.sigRange.YRange.Max);
            Assert.Equal(255, info.sigRange.PRange.Max);
            // Compared to three decimal places, since the width is a double.
            Assert.Equal(4.2, info.SignAreaWidthInInch, 3);
            Assert.Equal(info.sigRange.XRange.Max, vision.SignatureDataRange.XRange.Max);
            Assert.Equal(480, vision.SignaturePad.LCDPixels.XPixels);
            Assert.Equal(272, vision.SignaturePad.LCDPixels.YPixels);
        }

        [Fact]
        public void ClosedOrMissingPadRefusesCalls()
        {
            ePadVision vision = pad.Vision;
            try
            {
                vision.Close();
                // Close is waited on rather than checked at once, and -1 marks no open device.
                Assert.True(Pad.WaitUntil(() => vision.OpenedDeviceIndex == -1));
                // Reading a property of the closed pad gives F_NOTOPEN.
                Assert.Equal(HERROR.F_NOTOPEN, Pad.Error(() => { var b = vision.SignaturePad.BacklightLevel; }));
                // With one device, index 1 is out of range and gives F_INVALIDVALUE.
                Assert.Equal(HERROR.F_INVALIDVALUE, Pad.Error(() => vision.Open(1)));
            }
            finally
            {
                pad.Reopen();
            }
            Assert.Equal(0, vision.OpenedDeviceIndex);
        }

        [Fact]
        public void RebootAndFirmwareUpgradeSendTheirReports()
        {
            int mark = Pad.Mark();
            pad.Vision.RebootDevice();
            // The upgrade report carries 1 for true in byte 1 and the password as ASCII from byte
            // 2.
            pad.Vision.SetFWUpgrade(true, "secret");

            Assert.Single(Pad.Sent(mark, 0x10));
            byte[] upgrade = Assert.Single(Pad.Sent(mark, 0x11));
            Assert.Equal(1, upgrade[1]);
            Assert.Equal("secret", System.Text.Encoding.ASCII.GetString(upgrade, 2, 6));
        }

        [Fact]
        public void ReleaseMeReleasesTheDevice()
        {
            ePadVision other = new ePadVision();
            try
            {
                other.Open(0);
                // The sending operation is read through reflection from a private field of
                // ePadVision's base class, so renaming that field breaks this test.
                IAsyncResult sending = (IAsyncResult)typeof(ePadVision).BaseType
                    .GetField("iARDataSending", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(other);
                other.ReleaseMe();
                // After ReleaseMe the instance is disposed and cannot be opened again.
                Assert.Throws<ObjectDisposedException>(() => other.Open(0));
                // Waits up to three seconds for the report sending loop to finish.
                Assert.True(sending.AsyncWaitHandle.WaitOne(3000));     // its report sending loop ended
            }
            finally
            {
                pad.Reopen();
            }
        }
    }
}
