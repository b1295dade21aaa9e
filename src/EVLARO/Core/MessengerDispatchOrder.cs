namespace EVLARO.Core
{
    /// <summary>
    /// Named listener weights for IOrderedMessenger.Add; the value is the weight, and higher
    /// weights are called first. Before runs ahead of every numeric weight.
    /// </summary>
    public enum MessengerDispatchOrder
    {
        Before = int.MaxValue,
    }
}
