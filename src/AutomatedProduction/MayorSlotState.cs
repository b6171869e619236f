/*
 * Base of the mayor slot's states: Enter shows the slot only while it is open, and Update hands
 * back nextState, which a subclass sets to ask for a switch.
 */
namespace AutomatedProduction{
public abstract class MayorSlotState {
    protected MayorSlot mayorSlot;
    protected MayorSlotState nextState;

    public MayorSlotState(MayorSlot mayorSlot) {
       this.mayorSlot = mayorSlot; 
    }

    public virtual void Enter() {
        if (mayorSlot.IsOpen) {
            Show();
        }
    }
    public abstract void Exit();
    public abstract void Show();

    public virtual MayorSlotState Update() {
        return nextState;
    }

    public virtual void HandleGoodDropped(Producable goodData) { }
}
}
