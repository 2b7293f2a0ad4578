/// <summary>
/// A component that works on the slot machine.
/// </summary>
public interface IRequireSlotMachine
{
    SlotMachine _slotMachine { get; set; }
}
