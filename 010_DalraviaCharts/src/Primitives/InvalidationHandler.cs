using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Handles the invalidation of chart elements. Every rendering tick, this queue is
    /// processed. 
    /// </summary>
    public class InvalidationHandler
    {
        /// <summary>
        /// Only static members are used, so no instances are created.
        /// </summary>
        private InvalidationHandler()
        {
        }

        /// <summary>
        /// Defaults: invalidations run normally and not-yet-rendered elements get a layout pass
        /// first.
        /// </summary>
        static InvalidationHandler()
        {
            InvalidationsSuspended = false;
            ForceLayoutUpdateBeforeRendered = true;
        }

        /// <summary>
        /// Inserts an invalidation request at an appropriate point in the queue
        /// </summary>
        /// <param name="requester">Thing to request.</param>
        /// <param name="checkForDuplicates">Check for duplicate requests - can aid performance.</param>
        public static void RequestInvalidation(IInvalidatable requester, bool checkForDuplicates = true)
        {
            ArgumentValidation.AssertNotNull(requester, "requester");

            // The first request on a thread hooks that thread's Rendering event.
            InitialiseIfRequired();

            // Tracked so it can be marked Rendered after the next frame. The Contains check keeps
            // each element listed once.
            if (!requester.Rendered && ForceLayoutUpdateBeforeRendered && !_elementsNotYetRendered.Contains(requester)) 
                _elementsNotYetRendered.Add(requester);

            // Immediate mode skips the queue, the lock and the forced layout pass, but the element
            // was still tracked above.
            if (ForceImmediateInvalidate)
            {
                requester.DoInvalidate();
                return;
            }
  
            
            lock(_lockObject)
            {
                // The bucket is the first matching entry in INVALIDATION_TYPE_ORDER.
                var typeKey = GetKeyTypeForIInvalidatable(requester);

                List<IInvalidatable> list = null;
                if (_currentInvalidationRequestsByType.ContainsKey(typeKey) == false)
                {
                    list = new List<IInvalidatable>();
                    _currentInvalidationRequestsByType[typeKey] = list;
                }
                else
                {
                    list = _currentInvalidationRequestsByType[typeKey];
                }

                // The duplicate check is by reference, ignoring any Equals override.
                if (!checkForDuplicates)
                {
                    list.Add(requester);
                }
                else
                {
                    // Don't double add
                    if (!list.Contains(requester, new ReferenceEqualityComparer<IInvalidatable>()))
                        list.Add(requester);
                }
            }
        }

        /// <summary>
        /// Cancels an invalidation request for the supplied IInvalidatable
        /// </summary>
        /// <param name="toCancel">IInvalidatable whose request to cancel.</param>
        public static void CancelInvalidationRequest(IInvalidatable toCancel)
        {
            InitialiseIfRequired();

            lock (_lockObject)
            {
                // A null toCancel throws from the type lookup. Remove drops only the first
                // matching request.
                var typeKey = GetKeyTypeForIInvalidatable(toCancel);
                if (_currentInvalidationRequestsByType.ContainsKey(typeKey))
                {
                    _currentInvalidationRequestsByType[typeKey].Remove(toCancel);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether invalidations are, e.g. suspended for performance reasons
        /// or are being performed normally.
        /// </summary>
        public static bool InvalidationsSuspended { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the invalidation handler should force the target element to
        /// update itself ready for rendering before invalidating
        /// it. This is required for the majority of elements, since they are usually merely created and not
        /// added to the UI tree before being requested to render, and so need to have their layout updated.
        ///
        /// The flag is set by default to true.
        /// </summary>
        public static bool ForceLayoutUpdateBeforeRendered { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if invalidations are to be performed the moment the invalidate is requested (more or less), 
        /// or are to be performed on rendering tick, with the invalidation checker prioritising the formation of axes, then the 
        /// formation of series, then the general knock-on to other elements. 
        ///
        /// This flag is of great use in test
        /// </summary>
        public static bool ForceImmediateInvalidate { get; set; }

        /// <summary>
        /// Initialises the invalidation mechanism, if it has not already been initialised.
        /// </summary>
        private static void InitialiseIfRequired()
        {
            // A null dictionary means this thread is not set up yet. The lock object is created
            // first because thread-static fields start null on every thread.
            if (_currentInvalidationRequestsByType == null)
            {
                _lockObject = _lockObject ?? new object();
                lock (_lockObject)
                {
                    // Subscribed once per thread and never removed.
                    CompositionTarget.Rendering += InvokeInvalidation;
                    _elementsNotYetRendered = new List<IInvalidatable>();
                    _currentInvalidationRequestsByType = new Dictionary<Type, List<IInvalidatable>>();
                }
            }
        }

        private static Type GetKeyTypeForIInvalidatable(IInvalidatable requester)
        {
            // The first match wins, so an object that is both a chart and an axis goes to the
            // ChartBase bucket. typeof(object) matches anything.
            return INVALIDATION_TYPE_ORDER.FirstOrDefault(t => t.IsAssignableFrom(requester.GetType())) ?? typeof(object);
        }

        private static void DoInvalidations()
        {
            // This pluralisation is for better precision - invalidation is 
            // only done once per element, regardless of the amount of 
            // requests that element has, as it's the first one that was put.
            lock (_lockObject)
            {
                // The order is rescanned after every element, so requests added during a
                // DoInvalidate run in this same frame in priority order. The loop runs until every
                // bucket is empty.
                for (var nextTypeToInvalidate = GetNextTypeToInvalidate();
                    nextTypeToInvalidate != null;
                    nextTypeToInvalidate = GetNextTypeToInvalidate())
                {
                    var nextToInvalidate = _currentInvalidationRequestsByType[nextTypeToInvalidate][0];

                    // Unrendered elements get a layout pass so DoInvalidate sees measured sizes.
                    // Non-FrameworkElements skip it.
                    if (!nextToInvalidate.Rendered && ForceLayoutUpdateBeforeRendered)
                    {
                        var element = nextToInvalidate as FrameworkElement;

                        if (element != null)
                            element.UpdateLayout();
                    }

                    // Runs inside the lock. Monitor is reentrant on the same thread, so requests
                    // made from here do not block.
                    nextToInvalidate.DoInvalidate();

                    // The next check is a hack made necessary because I haven't investigated why duplicates of invalidation requests
                    // sometimes exist: the next check may be performed twice for the same element, redundantly firing PerformAutoArrange twice. 
                    if (_currentInvalidationRequestsByType[nextTypeToInvalidate].Any() 
                        && _currentInvalidationRequestsByType[nextTypeToInvalidate][0] == nextToInvalidate)
                    {
                        // Removal is skipped if the head changed, for example when DoInvalidate
                        // cancelled its own request, so another element's request is not dropped.
                        _currentInvalidationRequestsByType[nextTypeToInvalidate].RemoveAt(0);
                    
                    }
                }
            }
        }

        private static Type GetNextTypeToInvalidate()
        {
            // Null when every bucket is empty. Keys only ever come from this list.
            return INVALIDATION_TYPE_ORDER.FirstOrDefault(t => _currentInvalidationRequestsByType.ContainsKey(t)
                                                && _currentInvalidationRequestsByType[t].Any());

        }

        /// <summary>
        /// Order is priority: charts, then axes, then series. typeof(object) must stay last as the
        /// catch-all.
        /// </summary>
        private static List<Type> INVALIDATION_TYPE_ORDER = new List<Type>
            {  
                typeof(ChartBase),
                typeof(IAxisCommon),
                typeof(IChartSeriesCommon),
                typeof(object)
            };

        private static void InvokeInvalidation(object sender, EventArgs e)
        {
            // In design mode nothing is processed and elements are not marked Rendered.
            if (ChartBase.IsInDesignMode)
                return;

            // We should not invalidate until before the above element's layout has been updated,
            // as this may be dependent on the layout of target elements
            if (!InvalidationsSuspended)
            {
                // While suspended, requests accumulate until a frame after the flag is cleared.
                if (GetNextTypeToInvalidate() != null)
                    DoInvalidations();
            }

            // Marking happens after the queue is processed, so the layout passes above apply
            // first. It happens even while suspended.
            if (ForceLayoutUpdateBeforeRendered)
            {
                // These elements are marked as being rendered after the above requests to perform
                // layout updates have been performed, so that all elements are updated appropriately
                // before being marked as rendered. 
                lock (_lockObject)
                {
                    foreach (var element in _elementsNotYetRendered)
                    {
                        element.Rendered = true;
                    }
                    _elementsNotYetRendered.Clear();
                }
            }
        }

        /// <summary>
        /// Used internally only - returns the total number of invalidations queued.
        /// </summary>
        /// <returns></returns>
        internal static int InvalidationQueueCount()
        {
            // Counts duplicate requests too.
            return _currentInvalidationRequestsByType.Sum(pair => pair.Value.Count);
        }

        /// <summary>
        /// Each thread has its own lock, queue and Rendering hook. A request is seen only by the
        /// thread that made it.
        /// </summary>
        [ThreadStatic] 
        private static object _lockObject;

        [ThreadStatic] 
        private static Dictionary<Type, List<IInvalidatable>> _currentInvalidationRequestsByType;

        /// <summary>
        /// List of elements that have been rendered since the last element invalidation request was performed. 
        /// </summary>
        [ThreadStatic]
        private static List<IInvalidatable> _elementsNotYetRendered;

    }
}
