/*
 * Wraps an entity in an observable model whose setters write straight into the wrapped instance
 * and raise PropertyChanged through the toolkit's SetProperty. Every raised change except
 * IsChanged's own sets IsChanged, so any edit flags the model until the caller clears it.
 * SyncCollection fills an ObservableCollection of child models from an entity list and then
 * mirrors adds, removes and resets back into that list, optionally forwarding item and collection
 * events. The derived models call it from their constructors, so child edits come back up as
 * PropertyChanged on the parent.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.Common.Models;

/// <summary>
/// Base of the edit models: wraps an entity, raises property changes and keeps child model collections in step with the entity's lists.
/// </summary>
public abstract class BaseEntityModel<TEntity> : ObservableObject, IDisposable
    where TEntity : class
{
    /// <summary>
    /// Never null after construction; setters mutate it in place, and GetEntity hands out this same
    /// reference.
    /// </summary>
    protected readonly TEntity _entity;

    protected BaseEntityModel(TEntity entity)
    {
        _entity = entity ?? throw new ArgumentNullException(nameof(entity));
    }

    public TEntity GetEntity() => _entity;

    private bool _isChanged;

    /// <summary>True once a property has changed; the caller resets it.</summary>
    public bool IsChanged
    {
        get => _isChanged;
        set => SetProperty(ref _isChanged, value);
    }

    /// <summary>
    /// Raises the event first, then flags the model. The name check stops recursion and lets a
    /// caller reset IsChanged to false without it flipping straight back. Example: Name going from
    /// A to B raises Name, then IsChanged goes from false to true and raises IsChanged, which this
    /// check skips.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName != nameof(IsChanged))
            IsChanged = true;
    }

    /// <summary>Sets the entity's value and, where it changed, runs <paramref name="onChanged"/>.</summary>
    protected bool SetProperty<TModel, T>(T oldValue, T newValue, TModel model, Action<TModel, T> callback, Action onChanged, [CallerMemberName] string? propertyName = null)
        where TModel : class
    {
        // The toolkit overload returns false, without calling callback or raising events, when the
        // default equality comparer finds the values equal, so onChanged runs only after a real
        // write and its PropertyChanged.
        if (!SetProperty(oldValue, newValue, model, callback, propertyName))
            return false;
        onChanged();
        return true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Does nothing at this level; a derived model can override it to add cleanup.
    /// </summary>
    public virtual void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Shorthand that uses the static New required of TChildModel by the IFactory constraint and
    /// attaches no item or collection handlers.
    /// </summary>
    protected void SyncCollection<TChildEntity, TChildModel>(IList<TChildEntity> entities, ObservableCollection<TChildModel> models)
        where TChildEntity : class
        where TChildModel : BaseEntityModel<TChildEntity>, IFactory<TChildEntity, TChildModel>
        => SyncCollection(entities, models, TChildModel.New);

    /// <summary>
    /// Fills <paramref name="models"/> from <paramref name="entities"/>, then mirrors every add, remove or reset of the models into the entity list.
    /// </summary>
    protected void SyncCollection<TChildEntity, TChildModel>(
        IList<TChildEntity> entities,
        ObservableCollection<TChildModel> models,
        Func<TChildEntity, TChildModel> factory,
        PropertyChangedEventHandler? itemPropertyChanged = null,
        NotifyCollectionChangedEventHandler? collectionChanged = null)
        where TChildEntity : class
        where TChildModel : BaseEntityModel<TChildEntity>
    {
        // The clear and the fill below run before this call attaches its handler, so this call
        // does not copy these adds back into entities.
        models.Clear();
        foreach (var entity in entities)
        {
            var model = factory(entity);
            if (itemPropertyChanged != null) model.PropertyChanged += itemPropertyChanged;
            models.Add(model);
        }

        // After this point, models is the side to edit: every change is mirrored into entities
        // before collectionChanged is invoked, so that handler sees the updated list.
        models.CollectionChanged += (sender, args) =>
        {
            // Clear on an ObservableCollection raises Reset with no item lists, so the entity list
            // is rebuilt from the models in their current order.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                entities.Clear();
                foreach (var model in models) entities.Add(model.GetEntity());
            }
            else
            {
                // Actions without old items, such as Add, give null here, hence the empty
                // fallback; removed models are unsubscribed and their entities dropped.
                foreach (TChildModel model in args.OldItems ?? Array.Empty<TChildModel>())
                {
                    if (itemPropertyChanged != null) model.PropertyChanged -= itemPropertyChanged;
                    entities.Remove(model.GetEntity());
                }
                foreach (TChildModel model in args.NewItems ?? Array.Empty<TChildModel>())
                {
                    if (itemPropertyChanged != null) model.PropertyChanged += itemPropertyChanged;
                    // New entities are appended, not placed at the model's index; the Contains
                    // check keeps an entity that is already listed from being added twice.
                    if (!entities.Contains(model.GetEntity())) entities.Add(model.GetEntity());
                }
            }
            collectionChanged?.Invoke(sender, args);
        };
    }
}

/// <summary>
/// Adds only the self-typed TModel parameter; each model below passes its own type here and also
/// implements IFactory so SyncCollection can build it.
/// </summary>
public abstract class BaseEntityModel<TEntity, TModel> : BaseEntityModel<TEntity>
    where TEntity : class
    where TModel : BaseEntityModel<TEntity, TModel>
{
    protected BaseEntityModel(TEntity entity) : base(entity)
    {
    }
}
