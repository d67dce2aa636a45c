namespace Workforce.LorlaTor.Core.Penalties
{
    public enum PenaltyCycle
    {
        Undefined = -1,
        
        Weekly = 0,
        
        Fornightly = 1,
        
        Monthly = 2
    }
}
