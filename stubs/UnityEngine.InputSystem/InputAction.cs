// Stand-in for the Input System's InputAction and InputActionReference (headless): an action starts only when a test presses it.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public event Action<CallbackContext> started;

        // A press of the action's control, as a device would report it.
        internal void Start() => started?.Invoke(new CallbackContext());

        public readonly struct CallbackContext
        {
        }
    }

    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        // An asset reference always leads to an action.
        public InputAction action => m_Action ??= new InputAction();
    }
}
