namespace Shared.Common.Models
{
    /// <summary>
    /// Interfaccia generica con un metodo statico astratto factory 'New'
    /// che restituisce un'istanza della classe derivata.
    /// </summary>
    /// <typeparam name="TEntity">L'entità da cui si crea l'istanza.</typeparam>
    /// <typeparam name="TModel">La classe derivata che implementa l'interfaccia.</typeparam>
    public interface IFactory<TEntity , TModel>
        where TModel : IFactory<TEntity, TModel>
    {
        /// <summary>
        /// Static abstract, so generic code can create a model from its type alone, as
        /// SyncCollection does with TChildModel.New.
        /// </summary>
        static abstract TModel New(TEntity entity);
    }
}
