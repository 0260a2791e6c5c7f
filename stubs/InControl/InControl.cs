// Stand-in for the InControl input library: action sets bound to the engine's keyboard (no game pads here), touch buttons and the touch manager.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        A, D, J, K,
        Space, Escape,
        LeftArrow, RightArrow,
    }

    public enum InputControlType
    {
        Action1, Action2, Action3,
        LeftStickLeft, LeftStickRight,
        DPadLeft, DPadRight,
    }

    public enum BindingSourceRejectionType
    {
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }

        /// <summary>Held this frame.</summary>
        internal abstract bool Held { get; }

        /// <summary>Went down this frame (not held in the previous one).</summary>
        internal abstract bool Down { get; }

        public abstract bool Equals(BindingSource other);

        public override bool Equals(object other) => Equals(other as BindingSource);

        public override int GetHashCode() => Name.GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return !ReferenceEquals(a, null) && a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
    }

    public class KeyBindingSource : BindingSource
    {
        readonly Key key;
        readonly KeyCode code;

        public KeyBindingSource(Key key)
        {
            this.key = key;
            Enum.TryParse(key.ToString(), out code);
        }

        public override string Name => key.ToString();
        public override string DeviceName => "Keyboard";
        internal override bool Held => code != KeyCode.None && Input.GetKey(code);
        internal override bool Down => code != KeyCode.None && Input.GetKeyDown(code);

        public override bool Equals(BindingSource other) => other is KeyBindingSource k && k.key == key;
    }

    /// <summary>A game pad control; there is no game pad here, so it is never pressed.</summary>
    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control)
        {
            this.control = control;
        }

        public override string Name => control.ToString();
        public override string DeviceName => "Controller";
        internal override bool Held => false;
        internal override bool Down => false;

        public override bool Equals(BindingSource other) => other is DeviceBindingSource d && d.control == control;
    }

    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public bool UnsetDuplicateBindingsOnSet;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }

    public abstract class OneAxisInputControl
    {
        public abstract float Value { get; }
        public bool IsPressed => Value != 0;
    }

    /// <summary>Read from the keyboard when asked, so FixedUpdate and Update see the same state in a frame.</summary>
    public class PlayerAction : OneAxisInputControl
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();

        /// <summary>
        /// Pressed this frame and not in the previous one: a bound key went down and no bound key
        /// was already held.
        /// </summary>
        public bool WasPressed => bindings.Any(b => b.Down) && !bindings.Any(b => b.Held && !b.Down);

        public override float Value => bindings.Any(b => b.Held) ? 1 : 0;

        public void AddDefaultBinding(Key key) => AddDefaultBinding(new KeyBindingSource(key));

        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));

        public void AddDefaultBinding(BindingSource binding)
        {
            if (!bindings.Contains(binding))
            {
                bindings.Add(binding);
            }
        }

        /// <summary>Nothing listens for bindings here.</summary>
        public void StopListeningForBinding()
        {
        }
    }

    public class PlayerOneAxisAction : OneAxisInputControl
    {
        readonly PlayerAction negativeAction;
        readonly PlayerAction positiveAction;

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            this.negativeAction = negativeAction;
            this.positiveAction = positiveAction;
        }

        /// <summary>The positive side minus the negative side: -1, 0 or 1.</summary>
        public override float Value => positiveAction.Value - negativeAction.Value;
    }

    public abstract class PlayerActionSet
    {
        public BindingListenOptions ListenOptions = new BindingListenOptions();

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction();

        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            return new PlayerOneAxisAction(negativeAction, positiveAction);
        }

        /// <summary>Nothing is registered with an input manager here.</summary>
        public void Destroy()
        {
        }
    }

    /// <summary>How a touch button looks; it only holds its values.</summary>
    [Serializable]
    public class TouchSprite
    {
        public Sprite IdleSprite;
        public Sprite BusySprite;
        public Color IdleColor = Color.white;
    }

    /// <summary>An on-screen button; it holds its look and presses nothing here.</summary>
    public class TouchButtonControl : MonoBehaviour
    {
        public TouchSprite button = new TouchSprite();
    }

    public class TouchManager : MonoBehaviour
    {
        static TouchManager instance;

        public Camera touchCamera;

        /// <summary>The manager's camera: the manager is set in Awake and kept while it exists, even when its object is inactive.</summary>
        public static Camera Camera => instance == null ? null : instance.touchCamera;

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
