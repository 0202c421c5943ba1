// Stand-in for Unity's Input System (UnityEngine.InputSystem): one pointer that the host moves and
// presses, and input actions bound to its position ("<Pointer>/position") or press ("<Pointer>/press").
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem
{
    public sealed class Pointer
    {
        public static Pointer current { get; } = new Pointer();
        public Vector2 position { get; private set; }
        public bool isPressed { get; private set; }

        public void Move(Vector2 to) => position = to;

        /// <summary>Press actions start, then the event system sends OnPointerDown.</summary>
        public void Press()
        {
            isPressed = true;
            InputAction.Trigger(true);
            EventSystem.current?.PointerDown(position);
        }

        /// <summary>
        /// Release sends nothing to the event system, so pointer-up and click handlers never run,
        /// unlike Unity's UI input module.
        /// </summary>
        public void Release()
        {
            isPressed = false;
            InputAction.Trigger(false);
        }

        internal void Reset()
        {
            position = Vector2.zero;
            isPressed = false;
        }
    }

    public class InputAction
    {
        static readonly List<InputAction> _enabled = new List<InputAction>();
        readonly string _binding;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            _binding = binding ?? "";
        }

        public string name { get; }
        /// <summary>
        /// Only started and canceled exist in this stub; Unity's actions also raise performed.
        /// </summary>
        public event Action<CallbackContext> started, canceled;

        public void Enable()
        {
            if (!_enabled.Contains(this)) _enabled.Add(this);
        }

        public void Disable() => _enabled.Remove(this);

        public TValue ReadValue<TValue>() where TValue : struct =>
            (TValue)(_binding.EndsWith("/position") ? Pointer.current.position : (object)(Pointer.current.isPressed ? 1f : 0f));

        internal static void Trigger(bool press)
        {
            foreach (InputAction action in _enabled.ToArray())
            {
                if (!action._binding.EndsWith("/press")) continue;
                Action<CallbackContext> handlers = press ? action.started : action.canceled;
                Engine.Guard(() => handlers?.Invoke(new CallbackContext(action)));
            }
        }

        internal static void ResetAll()
        {
            _enabled.Clear();
            Pointer.current.Reset();
        }

        public readonly struct CallbackContext
        {
            internal CallbackContext(InputAction action) => this.action = action;
            public InputAction action { get; }
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }
}
