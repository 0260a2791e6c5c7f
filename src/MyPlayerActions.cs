/*
 * Declares an InControl action set with Cut, Jump, Interact, Left and Right buttons, plus a Move
 * axis built from Left and Right. CreateWithDefaultBindings builds the set with keyboard and
 * controller defaults. It also sets the listen options used when the player rebinds an action at
 * runtime.
 */
using InControl;
using UnityEngine;

public class MyPlayerActions : PlayerActionSet
{
    public PlayerAction Cut;
    public PlayerAction Jump;
    public PlayerAction Interact;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerOneAxisAction Move;
    public MyPlayerActions()
    {
        Cut = CreatePlayerAction("Cut");
        Jump = CreatePlayerAction("Jump");
        Interact = CreatePlayerAction("Interact");
        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        // Left is the negative side of the axis and Right the positive side, so both must be
        // created before this line.
        Move = CreateOneAxisPlayerAction(Left, Right);
    }
    
    public static MyPlayerActions CreateWithDefaultBindings()
    {
        var playerActions = new MyPlayerActions();
        playerActions.Cut.AddDefaultBinding(Key.J);
        playerActions.Cut.AddDefaultBinding(InputControlType.Action1);
        
        playerActions.Jump.AddDefaultBinding(Key.Space); 
        playerActions.Jump.AddDefaultBinding(InputControlType.Action2); 
        
        playerActions.Interact.AddDefaultBinding(Key.K);
        playerActions.Interact.AddDefaultBinding(InputControlType.Action3);
        
        // Each direction ends up with four default bindings (arrow key, A/D, left stick, d-pad),
        // and any of them drives Move.
        playerActions.Left.AddDefaultBinding(Key.LeftArrow);
        playerActions.Right.AddDefaultBinding(Key.RightArrow);
        
        playerActions.Left.AddDefaultBinding(Key.A);
        playerActions.Right.AddDefaultBinding(Key.D);
        
        playerActions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        playerActions.Right.AddDefaultBinding(InputControlType.LeftStickRight);

        playerActions.Left.AddDefaultBinding(InputControlType.DPadLeft);
        playerActions.Right.AddDefaultBinding(InputControlType.DPadRight);
        
        // These options only take effect while an action is listening for a new binding.
        playerActions.ListenOptions.IncludeUnknownControllers = true;
        playerActions.ListenOptions.MaxAllowedBindings       = 4;
        // Binding a control that another action already uses removes it from that other action.
        playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;
        playerActions.ListenOptions.OnBindingFound = (action, binding) =>
        {
            // Pressing Escape cancels listening; returning false discards the binding, while true
            // lets it be added.
            if (binding == new KeyBindingSource( Key.Escape ))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };
        playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
        {
            Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
        };
        playerActions.ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            Debug.Log("Binding rejected... " + reason);
        };
        
        return playerActions;
    }
}
