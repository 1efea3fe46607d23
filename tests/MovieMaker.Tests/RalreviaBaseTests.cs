using System;
using Ralrevia.Base;
using Xunit;

namespace MovieMaker.Tests
{
    public class RalreviaBaseTests
    {
        [Fact]
        public void RaiseError_TakesCallerNameAndCriticalSeverity()
        {
            var source = new Base();
            ErrorEventArgs raised = null;
            source.Error += (s, e) => raised = e;

            // With only a message, severity defaults to critical and no exception is attached.
            source.RaiseError("disk full");

            Assert.Equal("disk full", raised.Message);
            // The caller's name is filled in automatically, so the test method's own name is
            // expected.
            Assert.Equal(nameof(RaiseError_TakesCallerNameAndCriticalSeverity), raised.Function);
            Assert.Equal(SeverityType.Sev_Critical, raised.Severity);
            Assert.Null(raised.Exception);
        }

        [Fact]
        public void RaiseError_WithException_ReusesItsMessage()
        {
            var source = new Base();
            ErrorEventArgs raised = null;
            source.Error += (s, e) => raised = e;
            var ex = new InvalidOperationException("bad state");

            source.RaiseError(ex, "Save", SeverityType.Sev_Warning);

            // Given an exception and no message, the exception's text becomes the event message.
            Assert.Equal("bad state", raised.Message);
            Assert.Equal("Save", raised.Function);
            Assert.Same(ex, raised.Exception);
            Assert.Equal(SeverityType.Sev_Warning, raised.Severity);
        }

        [Fact]
        public void RaiseInfo_TakesCallerName()
        {
            var source = new Base();
            InfoEventArgs raised = null;
            source.Info += (s, e) => raised = e;

            source.RaiseInfo("ready");

            Assert.Equal("ready", raised.Message);
            Assert.Equal(nameof(RaiseInfo_TakesCallerName), raised.Function);
        }
    }
}
