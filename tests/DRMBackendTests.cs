/*
 * Checks how DRMBackend delivers answers to its listeners, using a stub subclass whose Answer sets
 * both status properties and then dispatches them. The first test registers two listeners on each
 * event, queries, then answers, and expects every listener to run in registration order with the
 * result and the backend itself as sender. The second test expects each query to throw until a
 * listener for its own event is registered.
 */
using System;
using System.Collections.Generic;
using SelbeRio.Interface.DRM.Common;
using Xunit;

public class DRMBackendTests
{
    /// <summary>
    /// Its lifecycle overrides do nothing and ShouldBeUsed is always true, so only the base class's
    /// query and dispatch logic runs.
    /// </summary>
    class TestBackend : DRMBackend
    {
        public override void Initialize(object param = null) { }
        public override void CleanUp() { }
        public override bool ShouldBeUsed => true;

        /// <summary>
        /// The statuses are set before dispatching so listeners see the new values, and support is
        /// dispatched before purchase, which is the order the first test expects.
        /// </summary>
        public void Answer(bool supported, bool purchased)
        {
            Supported = supported;
            Purchased = purchased;
            DispatchSupport();
            DispatchPurchased();
        }
    }

    [Fact]
    public void SupportAndPurchaseReachEveryListener()
    {
        var backend = new TestBackend();
        var heard = new List<string>();
        backend.SuportStatusUpdated += (r, t) => heard.Add($"support1 {r} {t == backend}");
        backend.SuportStatusUpdated += (r, t) => heard.Add($"support2 {r} {t == backend}");
        backend.PurchaseStatusUpdated += (r, t) => heard.Add($"purchase1 {r} {t == backend}");
        backend.PurchaseStatusUpdated += (r, t) => heard.Add($"purchase2 {r} {t == backend}");
        backend.QuerySupport();
        backend.QueryPurchaseStatus();

        backend.Answer(true, false);

        Assert.Equal(new[] { "support1 True True", "support2 True True", "purchase1 False True", "purchase2 False True" }, heard);
    }

    [Fact]
    public void QueryWithoutItsOwnListenerThrows()
    {
        var backend = new TestBackend();
        // Assert.Throws matches the exact type, so the base query must throw System.Exception
        // itself and not a subclass.
        Assert.Throws<Exception>(() => backend.QuerySupport());
        Assert.Throws<Exception>(() => backend.QueryPurchaseStatus());

        backend.SuportStatusUpdated += (r, t) => { };
        backend.QuerySupport();
        Assert.Throws<Exception>(() => backend.QueryPurchaseStatus());

        backend.PurchaseStatusUpdated += (r, t) => { };
        backend.QueryPurchaseStatus();
    }
}
