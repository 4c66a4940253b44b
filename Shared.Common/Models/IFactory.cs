namespace Shared.Common.Models
{
    /// <summary>
    /// Interfaccia generica con un metodo statico astratto factory 'New'
    /// che restituisce un'istanza della classe derivata.
    /// </summary>
    /// <typeparam name="TDerived">L'interfaccia generica.</typeparam>
    public interface IFactory<TSelf , TDerived>
        where TDerived : IFactory<TSelf, TDerived>
    {
        static abstract TDerived New(TSelf self);
    }
}
