/*
 * Turns WPF mouse, touch-manipulation, size and window key events into context objects and hands
 * them to one IBehaviour. RouteEventsFrom attaches this router's handlers to a UI element and
 * stores the IBehaviourEventSource on that element, so each handler can recover the source from
 * the sender. A handler first checks EventForwardingAllowed, then calls a delegate built in the
 * constructor. That delegate builds a PointerEventContext, GestureEventContext or KeyEventContext,
 * asks Behaviour.AcceptEvent, and only then calls the matching behaviour method. Button and
 * modifier state is shared across calls in _buttonState and _modifierKeyState: presses set flags,
 * releases clear them and capture loss resets them. Keyboard events come from the containing
 * window once SubscribeToKeyboardEvents is called, and Dispose removes them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// A helper class for routing manipulation events for behaviours
    /// </summary>
    internal class BehaviourEventRouter : DependencyObject, IDisposable
    {
        #region Fields

        /// <summary>
        /// Tracks the state of the default pointer button being down
        /// </summary>
        internal PointerButton _buttonState;

        /// <summary>
        /// Tracks the state of any keyboard modifiers
        /// </summary>
        internal ModifierKeys _modifierKeyState;

        /// <summary>
        /// The window on which key events are being subscribed
        /// </summary>
        private Window _rootWindow;
        /// <summary>
        /// Called by KeyDown and KeyUp with the window's key. Both build a KeyEventContext from
        /// _modifierKeyState and refresh that field, at different points.
        /// </summary>
        internal Action<Key> KeyDownAction;
        internal Action<Key> KeyUpAction;

        /// <summary>
        /// Built in the constructor by CreateAction. The Down delegate sets this button's flag in
        /// _buttonState, the Up delegate clears it, and the DoubleClick delegate leaves the state
        /// unchanged. The right, middle, X1 and X2 groups below follow the same pattern, each with
        /// its own flag.
        /// </summary>
        internal Action<IBehaviourEventSource, Point> PointerDefaultButtonDownAction;
        internal Action<IBehaviourEventSource, Point> PointerDefaultButtonUpAction;
        internal Action<IBehaviourEventSource, Point> PointerDefaultButtonDoubleClickAction;

        internal Action<IBehaviourEventSource, Point> PointerRightButtonDownAction;
        internal Action<IBehaviourEventSource, Point> PointerRightButtonUpAction;
        internal Action<IBehaviourEventSource, Point> PointerRightButtonDoubleClickAction;

        internal Action<IBehaviourEventSource, Point> PointerMiddleButtonDownAction;
        internal Action<IBehaviourEventSource, Point> PointerMiddleButtonUpAction;
        internal Action<IBehaviourEventSource, Point> PointerMiddleButtonDoubleClickAction;

        internal Action<IBehaviourEventSource, Point> PointerX1ButtonDownAction;
        internal Action<IBehaviourEventSource, Point> PointerX1ButtonUpAction;
        internal Action<IBehaviourEventSource, Point> PointerX1ButtonDoubleClickAction;

        internal Action<IBehaviourEventSource, Point> PointerX2ButtonDownAction;
        internal Action<IBehaviourEventSource, Point> PointerX2ButtonUpAction;
        internal Action<IBehaviourEventSource, Point> PointerX2ButtonDoubleClickAction;

        /// <summary>
        /// These are built with PointerButton.None, so their contexts carry the whole current
        /// _buttonState instead of a single button.
        /// </summary>
        internal Action<IBehaviourEventSource, Point> PointerEnterAction;
        internal Action<IBehaviourEventSource, Point> PointerMoveAction;
        internal Action<IBehaviourEventSource, Point> PointerLeaveAction;
        /// <summary>
        /// The third argument is the raw wheel delta from MouseWheelEventArgs.Delta. It is copied
        /// into the context's delta slot, which the button and move delegates fill with 0.
        /// </summary>
        internal Action<IBehaviourEventSource, Point, int> PointerWheelAction;
        
        /// <summary>
        /// These take the WPF manipulation args typed as EventArgs and cast them back to the
        /// specific args type inside the constructor lambdas. The shown lambdas never read the
        /// UIElement argument.
        /// </summary>
        internal Action<IBehaviourEventSource, UIElement, EventArgs> ManipulationStartedAction;
        internal Action<IBehaviourEventSource, UIElement, EventArgs> ManipulationInertiaStartingAction;
        internal Action<IBehaviourEventSource, UIElement, EventArgs> ManipulationDeltaAction;
        internal Action<IBehaviourEventSource, UIElement, EventArgs> ManipulationCompletedAction;
        internal Action<IBehaviourEventSource, UIElement, EventArgs> ManipulationStartingAction;

        #endregion
        #region Properties

        /// <summary>
        /// The only receiver of routed events. While it is null, EventForwardingAllowed returns
        /// false, so no pointer, gesture or size event gets through.
        /// </summary>
        public IBehaviour Behaviour { get; set; }

        /// <summary>
        /// Set to true by the constructor. When false, every pointer, gesture, size and key handler
        /// forwards nothing. PointerCaptureLost still clears _buttonState, because it does that
        /// before checking.
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion

        #region Constructors

        public BehaviourEventRouter()
        {
            IsEnabled = true;
            // _modifierKeyState is re-read from Keyboard.Modifiers before the context is built.
            // The context for this press therefore carries the modifiers as they are now, and
            // KeyUp later reuses the same stored value.
            KeyDownAction = key =>
                                {
                                    _modifierKeyState = GetKeyboardModifiers(key);
                                    var context = new KeyEventContext(key, _modifierKeyState);
                                    if (Behaviour != null && Behaviour.AcceptEvent(context))
                                    {
                                        Behaviour.KeyDown(context);
                                    }
                                };
            // The context uses the value stored by the previous key event, and the refresh happens
            // only after the behaviour has run. For example, if Ctrl was down at the last KeyDown
            // and Ctrl is now released, the behaviour still sees Control in the context for this
            // release. The field is re-read afterwards.
            KeyUpAction = key =>
                              {
                                  var context = new KeyEventContext(key, _modifierKeyState);
                                  if (Behaviour != null && Behaviour.AcceptEvent(context))
                                  {
                                      Behaviour.KeyUp(context);
                                  }
                                  _modifierKeyState = GetKeyboardModifiers(key);
                              };

            // The update runs inside the CreateAction delegate before AcceptEvent. The flag is
            // therefore set even when the behaviour declines the press, and a later move will
            // report this button as held.
            PointerDefaultButtonDownAction = CreateAction(
                PointerButton.Default,
                (sender, context) => Behaviour.PointerPressed(sender, context),
                () => _buttonState |= PointerButton.Default
            );
            // The HasFlag check matters because XOR on a clear bit would set it. Suppose a release
            // arrives without a recorded press, for example because the press happened outside the
            // element. Then ^= would turn the Default flag on. With the check, the state stays
            // unchanged.
            PointerDefaultButtonUpAction = CreateAction(
                PointerButton.Default,
                (sender, context) => Behaviour.PointerReleased(sender, context),
                () =>
                    {
                        if (_buttonState.HasFlag(PointerButton.Default))
                        {
                            _buttonState ^= PointerButton.Default;
                        }
                    }
            );
            // No update delegate is passed, so a double click leaves _buttonState exactly as the
            // preceding Down and Up left it.
            PointerDefaultButtonDoubleClickAction = CreateAction(
                PointerButton.Default,
                (sender, context) => Behaviour.PointerDoubleTapped(sender, context)
            );

            PointerRightButtonDownAction = CreateAction(
                PointerButton.Right,
                (sender, context) => Behaviour.PointerPressed(sender, context),
                () => _buttonState |= PointerButton.Right
            );
            PointerRightButtonUpAction = CreateAction(
                PointerButton.Right,
                (sender, context) => Behaviour.PointerReleased(sender, context),
                () =>
                    {
                        if (_buttonState.HasFlag(PointerButton.Right))
                        {
                            _buttonState ^= PointerButton.Right;
                        }
                    }
            );
            PointerRightButtonDoubleClickAction = CreateAction(
                PointerButton.Right,
                (sender, context) => Behaviour.PointerDoubleTapped(sender, context)
            );

            PointerMiddleButtonDownAction = CreateAction(
                PointerButton.Middle,
                (sender, context) => Behaviour.PointerPressed(sender, context),
                () => _buttonState |= PointerButton.Middle
            );
            PointerMiddleButtonUpAction = CreateAction(
                PointerButton.Middle,
                (sender, context) => Behaviour.PointerReleased(sender, context),
                () =>
                    {
                        if (_buttonState.HasFlag(PointerButton.Middle))
                        {
                            _buttonState ^= PointerButton.Middle;
                        }
                    }
            );
            PointerMiddleButtonDoubleClickAction = CreateAction(
                PointerButton.Middle,
                (sender, context) => Behaviour.PointerDoubleTapped(sender, context)
            );

            PointerX1ButtonDownAction = CreateAction(
                PointerButton.XButton1,
                (sender, context) => Behaviour.PointerPressed(sender, context),
                () => _buttonState |= PointerButton.XButton1
            );
            PointerX1ButtonUpAction = CreateAction(
                PointerButton.XButton1,
                (sender, context) => Behaviour.PointerReleased(sender, context),
                () =>
                    {
                        if (_buttonState.HasFlag(PointerButton.XButton1))
                        {
                            _buttonState ^= PointerButton.XButton1;
                        }
                    }
            );
            PointerX1ButtonDoubleClickAction = CreateAction(
                PointerButton.XButton1,
                (sender, context) => Behaviour.PointerDoubleTapped(sender, context)
            );

            PointerX2ButtonDownAction = CreateAction(
                PointerButton.XButton2,
                (sender, context) => Behaviour.PointerPressed(sender, context),
                () => _buttonState |= PointerButton.XButton2
            );
            PointerX2ButtonUpAction = CreateAction(
                PointerButton.XButton2,
                (sender, context) => Behaviour.PointerReleased(sender, context),
                () =>
                    {
                        if (_buttonState.HasFlag(PointerButton.XButton2))
                        {
                            _buttonState ^= PointerButton.XButton2;
                        }
                    }
            );
            PointerX2ButtonDoubleClickAction = CreateAction(
                PointerButton.XButton2,
                (sender, context) => Behaviour.PointerDoubleTapped(sender, context)
            );

            // Because PointerButton.None is passed, CreateAction puts the current mask into the
            // context. For example, a move with the left and right buttons held carries
            // Default|Right, and a move with nothing held carries None.
            PointerMoveAction = CreateAction(
                PointerButton.None,
                (sender, context) => Behaviour.PointerMoved(sender, context)
            );
            PointerEnterAction = CreateAction(
                PointerButton.None,
                (sender, context) => Behaviour.PointerEntered(sender, context)
            );
            PointerLeaveAction = CreateAction(
                PointerButton.None,
                (sender, context) => Behaviour.PointerExited(sender, context)
            );
            // This delegate is built directly rather than through CreateAction and does not call
            // AcceptEvent itself. PointerWheel makes that check on an equal context before
            // invoking it. The mask reported is the current _buttonState.
            PointerWheelAction = (eventSource, position, delta) =>
                                     {
                                         var context = new PointerEventContext(position,
                                                                               GetKeyboardModifiers(),
                                                                               _buttonState,
                                                                               delta);
                                         Behaviour.PointerWheelChanged(eventSource, context);
                                     };

            // Expects e to be a ManipulationStartedEventArgs, which is the type the
            // ManipulationStarted handler passes. Every gesture context here is tagged
            // GestureType.Undefined and carries a wrapper object built from the WPF args.
            ManipulationStartedAction = (eventSource, element, e) =>
                                            {
                                                var args = e as ManipulationStartedEventArgs;
                                                var context = new GestureEventContext(GestureType.Undefined,
                                                    new ManipulationStarted(args.ManipulationOrigin,
                                                                            args.ManipulationContainer,
                                                                            args.Manipulators));
                                                if (Behaviour != null && Behaviour.AcceptEvent(context))
                                                {
                                                    Behaviour.GestureStarted(eventSource, context);
                                                }
                                            };
            // args.Complete is wrapped in a ManipulationDelta.CompleteType delegate. The behaviour
            // can then invoke the args' Complete method through the context, without holding the
            // WPF args itself.
            ManipulationDeltaAction = (eventSource, element, e) =>
                                          {
                                              var args = e as ManipulationDeltaEventArgs;
                                              var context = new GestureEventContext(GestureType.Undefined,
                                                  new ManipulationDelta(args.Velocities,
                                                                        args.IsInertial,
                                                                        args.CumulativeManipulation,
                                                                        args.DeltaManipulation,
                                                                        new ManipulationDelta.CompleteType(args.Complete),
                                                                        args.ManipulationOrigin,
                                                                        args.ManipulationContainer,
                                                                        args.Manipulators));
                                              if (Behaviour != null && Behaviour.AcceptEvent(context))
                                              {
                                                  Behaviour.GestureInProgress(eventSource, context);
                                              }
                                          };
            // Passes the final velocities, the total manipulation and whether the manipulation
            // ended during inertia. The behaviour receives these through GestureEnded.
            ManipulationCompletedAction = (eventSource, element, e) =>
                                              {
                                                  var args = e as ManipulationCompletedEventArgs;
                                                  var context = new GestureEventContext(GestureType.Undefined,
                                                      new ManipulationCompleted(args.FinalVelocities,
                                                                                args.IsInertial,
                                                                                args.TotalManipulation,
                                                                                args.ManipulationOrigin,
                                                                                args.ManipulationContainer,
                                                                                args.Manipulators));
                                                  if (Behaviour != null && Behaviour.AcceptEvent(context))
                                                  {
                                                      Behaviour.GestureEnded(eventSource, context);
                                                  }
                                              };
            // Forwards the initial velocities together with the args' expansion, rotation and
            // translation inertia behaviour objects, so GestureInertiaStarting receives them.
            ManipulationInertiaStartingAction = (eventSource, element, e) =>
                                                    {
                                                        var args = e as ManipulationInertiaStartingEventArgs;
                                                        var context = new GestureEventContext(GestureType.Undefined,
                                                            new ManipulationInertiaStarted(args.InitialVelocities,
                                                                                           args.ExpansionBehavior,
                                                                                           args.RotationBehavior,
                                                                                           args.TranslationBehavior,
                                                                                           args.ManipulationOrigin,
                                                                                           args.ManipulationContainer,
                                                                                           args.Manipulators));
                                                        if (Behaviour != null && Behaviour.AcceptEvent(context))
                                                        {
                                                            Behaviour.GestureInertiaStarting(eventSource, context);
                                                        }
                                                    };
            // This is the earliest manipulation notification. It carries the single-touch setting,
            // the pivot and the manipulation mode, and has no origin point, unlike the later
            // stages.
            ManipulationStartingAction = (eventSource, element, e) =>
                                             {
                                                 var args = e as ManipulationStartingEventArgs;
                                                 var context = new GestureEventContext(GestureType.Undefined,
                                                     new ManipulationStarting(args.IsSingleTouchEnabled,
                                                                              args.Pivot,
                                                                              args.Mode,
                                                                              args.ManipulationContainer,
                                                                              args.Manipulators));
                                                 if (Behaviour != null && Behaviour.AcceptEvent(context))
                                                 {
                                                     Behaviour.GestureStarting(eventSource, context);
                                                 }
                                             };
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A null element is ignored. Each call adds the handlers again, so routing the same
        /// element twice delivers each event twice. The source is stored on the element last, and
        /// any handler that resolves it through the attached property needs it.
        /// </summary>
        public void RouteEventsFrom(UIElement behaviourUIElement, IBehaviourEventSource behaviourEventSource)
        {
            if (behaviourUIElement != null)
            {
                // SizeChanged is declared on FrameworkElement. An element that is only a UIElement
                // is still routed for pointer and gesture input but never reports size changes.
                var frameworkElement = behaviourUIElement as FrameworkElement;
                if (frameworkElement != null)
                {
                    frameworkElement.SizeChanged += SizeChanged;
                }
                // Mouse button and wheel input is handed to MouseClickAdapter along with this
                // router's button, double-click and wheel handlers. Button events therefore reach
                // this class only through that adapter.
                var adapter = new MouseClickAdapter(behaviourUIElement,
                                                    PointerDefaultButtonDown, PointerDefaultButtonUp,
                                                    PointerDefaultButtonDoubleClick,
                                                    PointerRightButtonDown, PointerRightButtonUp,
                                                    PointerRightButtonDoubleClick,
                                                    PointerWheel,
                                                    PointerMiddleButtonDown, PointerMiddleButtonUp,
                                                    PointerMiddleButtonDoubleClick,
                                                    PointerX1ButtonDown, PointerX1ButtonUp,
                                                    PointerX1ButtonDoubleClick,
                                                    PointerX2ButtonDown, PointerX2ButtonUp,
                                                    PointerX2ButtonDoubleClick);
                behaviourUIElement.MouseMove += PointerMove;
                behaviourUIElement.MouseLeave += PointerLeave;
                behaviourUIElement.MouseEnter += PointerEnter;
                // Subscribing to capture loss lets PointerCaptureLost clear _buttonState when a
                // release is never delivered to the element.
                behaviourUIElement.LostMouseCapture += PointerCaptureLost;

                behaviourUIElement.ManipulationStarted += ManipulationStarted;
                behaviourUIElement.ManipulationDelta += ManipulationDelta;
                behaviourUIElement.ManipulationCompleted += ManipulationCompleted;
                behaviourUIElement.ManipulationStarting += ManipulationStarting;
                behaviourUIElement.ManipulationInertiaStarting += ManipulationInertiaStarting;

                // Stores the source on the element. A handler whose sender does not implement
                // IBehaviourEventSource can then look it up with
                // BehaviourEventSourceMetadata.GetEventSource.
                behaviourUIElement.SetValue(BehaviourEventSourceMetadata.EventSourceProperty, behaviourEventSource);
            }
        }

        /// <summary>
        /// The result depends only on Keyboard.Modifiers at the moment of the call, whatever key is
        /// passed.
        /// </summary>
        private ModifierKeys GetKeyboardModifiers(Key key = Key.None)
        {
            return Keyboard.Modifiers;
        }

        /// <summary>
        /// Builds a pointer delegate for one button. If button is None, the context reports the
        /// current _buttonState. Otherwise it reports just that button. The optional update then
        /// changes _buttonState, and only if AcceptEvent passes is behaviourEvent invoked.
        /// </summary>
        private Action<IBehaviourEventSource, Point> CreateAction(
            PointerButton button,
            Action<IBehaviourEventSource, PointerEventContext> behaviourEvent,
            Action update = null)
        {
            return (eventSource, position) =>
            {
                // The state is chosen before update runs. For example, a right press while the
                // left button is held yields a context with Right alone, and afterwards
                // _buttonState becomes Default|Right.
                var state = button == PointerButton.None
                                ? _buttonState
                                : button;
                // The update runs whether or not the behaviour later accepts the event. This keeps
                // _buttonState in step with the physical buttons, independent of the behaviour's
                // filtering.
                if (update != null)
                {
                    update.Invoke();
                }
                // Modifiers are read live from Keyboard.Modifiers here. They are not taken from
                // _modifierKeyState, which changes only when window key events arrive. The delta
                // is fixed at 0 for non-wheel events.
                var context = new PointerEventContext(position,
                                                      Keyboard.Modifiers,
                                                      state,
                                                      0);
                if (Behaviour != null && Behaviour.AcceptEvent(context))
                {
                    behaviourEvent.Invoke(eventSource, context);
                }
            };
        }

        /// <summary>
        /// Subscribes the control to all keyboard events even when not in focus
        /// </summary>
        /// <param name="behaviourEventSource">The control to subscribe event listeners to</param> 
        public void SubscribeToKeyboardEvents(IBehaviourEventSource behaviourEventSource)
        {
            // Any handlers on a previously found window are removed first, so calling this again
            // never leaves this router attached to two windows.
            UnsubscribeFromKeyboardEvents();

            // Find the containing window, if there is one, and subscribe to window key events
            _rootWindow = Window.GetWindow(behaviourEventSource as DependencyObject);
            // If the source is not inside a Window, for example because it is not yet in a visual
            // tree, _rootWindow is null and no key events are routed until this is called again.
            if (_rootWindow != null)
            {
                _rootWindow.KeyDown += KeyDown;
                _rootWindow.KeyUp += KeyUp;
            }
        }

        /// <summary>
        /// Dispose the BehaviourEventRouter, unsubscribing the behaviour from any keyboard events.
        /// </summary>
        public void Dispose()
        {
            // Only the window key handlers are detached. Handlers that RouteEventsFrom added to
            // elements remain attached.
            UnsubscribeFromKeyboardEvents();
        }

        /// <summary>
        /// _rootWindow keeps its value after removal, so a repeated call removes the handlers again
        /// and leaves nothing attached.
        /// </summary>
        private void UnsubscribeFromKeyboardEvents()
        {
            if (_rootWindow != null)
            {
                _rootWindow.KeyDown -= KeyDown;
                _rootWindow.KeyUp -= KeyUp;
            }
        }

        /// <summary>
        /// All four conditions must hold. A behaviour with null AcceptedSources receives no
        /// pointer, gesture or size events at all, and the source filter decides which event
        /// sources are accepted.
        /// </summary>
        protected bool EventForwardingAllowed(IBehaviourEventSource sender)
        {
            return IsEnabled && Behaviour != null && Behaviour.AcceptedSources != null &&
                   Behaviour.AcceptedSources.Accept(sender);
        }

        /// <summary>
        /// This source lookup is shared by every handler below. The sender itself is used when it
        /// implements IBehaviourEventSource, otherwise the value RouteEventsFrom stored on the
        /// element. Positions are taken relative to the sender element.
        /// </summary>
        public void PointerEnter(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerEnterAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        /// <summary>
        /// Each button handler from here to the X2 double-click differs only in the delegate it
        /// calls. The delegate decides how _buttonState changes and which behaviour method runs.
        /// </summary>
        public void PointerDefaultButtonDown(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerDefaultButtonDownAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerDefaultButtonUp(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerDefaultButtonUpAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        /// <summary>
        /// Double-click handlers take plain MouseEventArgs, since only the position is read from
        /// the args.
        /// </summary>
        public void PointerDefaultButtonDoubleClick(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerDefaultButtonDoubleClickAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerRightButtonDownAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerRightButtonUpAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerRightButtonDoubleClick(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerRightButtonDoubleClickAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerMiddleButtonDown(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerMiddleButtonDownAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerMiddleButtonUp(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerMiddleButtonUpAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerMiddleButtonDoubleClick(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerMiddleButtonDoubleClickAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX1ButtonDown(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX1ButtonDownAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX1ButtonUp(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX1ButtonUpAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX1ButtonDoubleClick(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX1ButtonDoubleClickAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX2ButtonDown(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX2ButtonDownAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX2ButtonUp(object sender, MouseButtonEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX2ButtonUpAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        public void PointerX2ButtonDoubleClick(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerX2ButtonDoubleClickAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        /// <summary>
        /// Moves are forwarded with the accumulated _buttonState, which lets a behaviour tell a
        /// drag from a hover.
        /// </summary>
        public void PointerMove(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerMoveAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        /// <summary>
        /// The context is built here only to ask AcceptEvent. PointerWheelAction then builds its
        /// own context with the same values.
        /// </summary>
        public void PointerWheel(object sender, MouseWheelEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                var position = e.GetPosition(sender as UIElement);
                var context = new PointerEventContext(position,
                                                      GetKeyboardModifiers(),
                                                      _buttonState,
                                                      e.Delta);
                if (Behaviour != null && Behaviour.AcceptEvent(context))
                {
                    PointerWheelAction(eventSource, position, e.Delta);
                    // The event is marked handled only when the behaviour accepts it. A declined
                    // or blocked wheel event keeps routing to other handlers.
                    e.Handled = true;
                }
            }
        }

        public void PointerLeave(object sender, MouseEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                PointerLeaveAction(eventSource, e.GetPosition(sender as UIElement));
            }
        }

        /// <summary>
        /// _buttonState is reset before any check, so a disabled router or a rejected source still
        /// drops all held flags. Without this, a button released after capture moved elsewhere
        /// would stay flagged. The behaviour call is not passed through AcceptEvent.
        /// </summary>
        public void PointerCaptureLost(object sender, MouseEventArgs e)
        {
            _buttonState = PointerButton.None;
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                Behaviour.PointerCaptureLost(eventSource);
            }
        }

        /// <summary>
        /// The manipulation handlers pass the sender as a UIElement together with the unchanged WPF
        /// args. The constructor lambdas cast those args back to their specific type.
        /// </summary>
        public void ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                ManipulationStartedAction(eventSource, sender as UIElement, e);
            }
        }

        public void ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                ManipulationDeltaAction(eventSource, sender as UIElement, e);
            }
        }

        public void ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                ManipulationCompletedAction(eventSource, sender as UIElement, e);
            }
        }

        public void ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                ManipulationStartingAction(eventSource, sender as UIElement, e);
            }
        }

        public void ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                ManipulationInertiaStartingAction(eventSource, sender as UIElement, e);
            }
        }

        /// <summary>
        /// Event called when a keyboard key has been pressed.
        /// </summary>
        public void KeyDown(object sender, KeyEventArgs e)
        {
            // Only IsEnabled is checked, with no source filtering, because key events come from
            // the window rather than from an event source. KeyDownAction itself tolerates a null
            // Behaviour.
            if (IsEnabled)
            {
                KeyDownAction(e.Key);
            }
        }

        /// <summary>
        /// Event called when a keyboard key is released.
        /// </summary>
        public void KeyUp(object sender, KeyEventArgs e)
        {
            // The same gate as KeyDown. The release still reaches KeyUpAction even if the matching
            // press arrived while the router was disabled, and it is then judged with whatever
            // _modifierKeyState was last stored.
            if (IsEnabled)
            {
                KeyUpAction(e.Key);
            }
        }

        /// <summary>
        /// Size changes go straight to the behaviour with the WPF args, without building a context
        /// and without calling AcceptEvent. Only EventForwardingAllowed gates them.
        /// </summary>
        public void SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var eventSource = sender as IBehaviourEventSource ?? BehaviourEventSourceMetadata.GetEventSource(sender as UIElement);
            if (EventForwardingAllowed(eventSource))
            {
                Behaviour.BehaviourCanvasSizeChanged(eventSource, e);
            }
        }

        #endregion Methods
    }
}
