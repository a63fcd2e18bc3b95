/*
 * Checks CResult's per-request result slot, a CThread that carries the current request into a
 * worker thread, and Current.FilterUrl's rewriting of the request query.
 */
using System;
using System.Threading;
using Sollevex.Data;
using Xunit;

namespace Sollevex.Tests
{
    public class RequestTests
    {
        [Fact]
        public void CurrentResultComesBackOnceWhenCleared()
        {
            Web.Request("");
            CResult.CurrentResult(new CResult(1, "saved"));
            // false reads the stored result without clearing it, so the next call still finds it.
            // true clears it, after which the given defaults come back.
            Assert.Equal("saved", CResult.CurrentResult(0, "none", false).Message);
            CResult Result = CResult.CurrentResult(0, "none", true);
            Assert.Equal(1, Result.Result);
            Assert.Equal("saved", Result.Message);
            Result = CResult.CurrentResult(-1, "none", true);
            Assert.Equal(-1, Result.Result);
            Assert.Equal("none", Result.Message);
        }

        [Fact]
        public void ThreadCarriesTheRequestAndCallsBackWithItself()
        {
            var Context = Web.Request("");
            CThread Sender = null;
            string Name = null;
            var Thread = new CThread("worker", s => { Sender = s; Name = System.Threading.Thread.CurrentThread.Name; });
            Thread.MainThread.Join();
            Assert.Same(Thread, Sender);
            Assert.Equal("worker", Name);
            Assert.Same(Context, Thread.Contexts);
            Assert.Same(Context.Session, Thread.Sessions);
            Assert.NotNull(Thread.Identity);
            Assert.Null(Thread.StandardError);

            // An exception thrown in the callback ends up in StandardError instead of escaping the
            // thread.
            var Failing = new CThread("failing", s => { throw new InvalidOperationException("stop"); });
            Failing.MainThread.Join();
            Assert.Equal("stop", Failing.StandardError.Message);
        }

        [Fact]
        public void FilterUrlSetsOneQueryValueAndKeepsTheOthers()
        {
            Web.Request("PageId=2&q=a+b");
            // An existing key keeps its place and gets the new value. A new key is appended, and
            // q=a+b stays as written.
            Assert.Equal("/list.aspx?PageId=5&q=a+b", Current.FilterUrl("PageId", "5"));
            Assert.Equal("/list.aspx?PageId=2&q=a+b&Sort=Name", Current.FilterUrl("Sort", "Name"));
        }
    }
}
