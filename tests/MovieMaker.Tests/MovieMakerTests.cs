using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using ErrorEventArgs = Ralrevia.Base.ErrorEventArgs;
using SeverityType = Ralrevia.Base.SeverityType;

namespace MovieMaker.Tests
{
    public class MovieMakerTests
    {
        // The editor's time texts: position, duration and trim points; the library's durations without milliseconds.
        [Fact]
        public void FormatTime_ShowsMinutesSecondsAndMillisecondsOfThePosition()
        {
            var position = new TimeSpan(0, 0, 1, 5, 50);

            Assert.Equal("01:05.050", Utils.FormatTime(position));
            Assert.Equal("01:05", Utils.FormatTime(position, false));
        }

        // Sizes of the library's tracks and of the phone's memory in the support mail.
        [Theory]
        [InlineData(1023L, "1023 bytes")]
        [InlineData(1536L, "1.50 KB")]
        [InlineData(5L * 1024 * 1024 + 512 * 1024, "5.50 MB")]
        [InlineData(3L * 1024 * 1024 * 1024, "3.00 GB")]
        public void FileSizeFormat_PicksTheBinaryUnitBySize(long bytes, string expected)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, Extensions.FileSizeFormat(bytes));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // The effects page previews an effect by its class id, and the engine finds it on a clip by the same id.
        [Fact]
        public void ToClassId_GivesEachEffectItsOwnClassAndUndefinedNone()
        {
            var videoIds = Enum.GetValues<VideoEffectClassIds>().Where(x => x != VideoEffectClassIds.Undefined).Select(x => x.ToClassId()).ToList();

            Assert.DoesNotContain("Unknown", videoIds);
            Assert.DoesNotContain(string.Empty, videoIds);
            Assert.Equal(videoIds.Count, videoIds.Distinct().Count());
            Assert.Equal(string.Empty, VideoEffectClassIds.Undefined.ToClassId());
            Assert.DoesNotContain(AudioEffectClassIds.FadeEffect.ToClassId(), new[] { string.Empty, "Unknown" });
            Assert.Equal(string.Empty, AudioEffectClassIds.Undefined.ToClassId());
        }

        // The engine's failures reach App.Base_Error, which shows the exception under the function's name.
        [Fact]
        public void EngineBase_ReportsAFailureWithItsExceptionAsCritical()
        {
            var engineBase = new MovieMaker.Ralrevia.Base();
            var reports = new List<ErrorEventArgs>();
            engineBase.Error += (s, e) => reports.Add(e);
            var failure = new IOException("disk full");

            engineBase.RaiseError(failure, "SaveProject");
            engineBase.RaiseError("project not valid", "OpenProject", failure);
            engineBase.RaiseError("busy");

            Assert.Equal(new[] { "disk full", "project not valid", "busy" }, reports.Select(x => x.Message));
            Assert.Equal(new[] { "SaveProject", "OpenProject", nameof(EngineBase_ReportsAFailureWithItsExceptionAsCritical) }, reports.Select(x => x.Function));
            Assert.Equal(new Exception[] { failure, failure, null }, reports.Select(x => x.Exception));
            Assert.Equal(new[] { SeverityType.Sev_Critical, SeverityType.Sev_Critical, SeverityType.DebugInfo }, reports.Select(x => x.Severity));
        }
    }
}
