/*
 * Base class for a DRM backend that reports whether a product is supported and purchased.
 * Subclasses set Supported and Purchased, then call the dispatch methods, which pass the value and
 * the backend to subscribers. The query methods require a listener to be subscribed first, so a
 * result raised during the query is not lost.
 */
using System;

namespace SelbeRio.Interface.DRM.Common
{
    public abstract class DRMBackend
    {
        /// <summary>
        /// Set once any purchase listener is added. Removing listeners never clears it.
        /// </summary>
        private bool HasPurchaseListener;
        private bool HasSupportListener;

        public abstract void Initialize(object param = null);
        public abstract void CleanUp();

        public abstract bool ShouldBeUsed { get; }

        public bool Supported { get; protected set; }
        public bool Purchased { get; protected set; }

        public delegate void DRMBackendListener(bool response, DRMBackend target);

        public event DRMBackendListener SuportStatusUpdated
        {
            add
            {
                HasSupportListener = true;
                InternalSuportStatusUpdated += value;
            }
            remove { InternalSuportStatusUpdated -= value; }
        }

        public event DRMBackendListener PurchaseStatusUpdated
        {
            add
            {
                HasPurchaseListener = true;
                InternalPurchaseStatusUpdated += value;
            }
            remove { InternalPurchaseStatusUpdated -= value; }
        }

        private event DRMBackendListener InternalSuportStatusUpdated;
        private event DRMBackendListener InternalPurchaseStatusUpdated;

        /// <summary>
        /// Checks only the listener precondition. It throws if no purchase listener was ever
        /// subscribed, even if one was later removed.
        /// </summary>
        public virtual void QueryPurchaseStatus()
        {
            if (!HasPurchaseListener)
            {
                throw new Exception("Do not query purhcase status before adding a listener for it, result might " +
                                    "come back before you can add it!");
            }
        }

        /// <summary>
        /// Same check for support listeners. The message text still mentions purchase status.
        /// </summary>
        public virtual void QuerySupport()
        {
            if (!HasSupportListener)
            {
                throw new Exception("Do not query purhcase status before adding a listener for it, result might " +
                                    "come back before you can add it!");
            }
        }

        protected virtual void DispatchSupport()
        {
            // With no subscribers the null-conditional invoke does nothing.
            InternalSuportStatusUpdated?.Invoke(Supported, this);
        }

        protected virtual void DispatchPurchased()
        {
            InternalPurchaseStatusUpdated?.Invoke(Purchased, this);
        }
    }
}
