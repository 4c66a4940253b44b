/*
 * Wraps terminal template entities and their screen entries in bindable models whose setters write
 * each new value to the underlying entity through SetProperty. At construction, the template model
 * mirrors the entity's screen list into an observable collection.
 */
using Shared.Common.Entities;
using System;
using System.Collections.ObjectModel;

namespace Shared.Common.Models
{
    public class TerminalTemplateModel : BaseEntityModel<TerminalTemplate, TerminalTemplateModel>,
         IFactory<TerminalTemplate, TerminalTemplateModel>
    {
        public ObservableCollection<TerminalTemplateScreenModel> TerminalTemplateScreens { get; } = new();


        /// <summary>
        /// The parameterless constructor wraps a fresh entity, so a new template starts with an
        /// empty screen list.
        /// </summary>
        public TerminalTemplateModel() : this(new TerminalTemplate())
        {
        }

        public TerminalTemplateModel(TerminalTemplate terminalTemplate) : base(terminalTemplate)
        {
            // Ensures the entity has a non-null list before SyncCollection links it to
            // TerminalTemplateScreens.
            terminalTemplate.TerminalTemplateScreens ??= [];
            SyncCollection(terminalTemplate.TerminalTemplateScreens, TerminalTemplateScreens);
        }
        /// <summary>
        /// Static factory for IFactory that wraps an existing entity instead of creating one.
        /// </summary>
        public static TerminalTemplateModel New(TerminalTemplate e) => new(e);

        public Guid? Id => _entity.Id;
        public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }
            

    }
   
    public class TerminalTemplateScreenModel : BaseEntityModel<TerminalTemplateScreen, TerminalTemplateScreenModel>,
         IFactory<TerminalTemplateScreen, TerminalTemplateScreenModel>
    {

        public TerminalTemplateScreenModel() : this(new TerminalTemplateScreen())
        {
        }

        public TerminalTemplateScreenModel(TerminalTemplateScreen terminalTemplateScreen) : base(terminalTemplateScreen)
        {
        }
        public static TerminalTemplateScreenModel New(TerminalTemplateScreen e) => new(e);

        public Guid? Id => _entity.Id;
        public Guid? TerminalTemplateId => _entity.TerminalTemplateId;
        public Guid? TerminalScreenId => _entity.TerminalScreenId;
        public int SortOrder { get => _entity.SortOrder; set => SetProperty(_entity.SortOrder, value, _entity, (u, n) => u.SortOrder = n); }
        public TerminalScreen TerminalScreen { get => _entity.TerminalScreen; 
            set
            {
                // The reference is set first, then the id, so both point at the same screen; a
                // null value clears TerminalScreenId through value?.Id.
                SetProperty(_entity.TerminalScreen, value, _entity, (u, n) => u.TerminalScreen = n);
                SetProperty(_entity.TerminalScreenId, value?.Id, _entity, (u, n) => u.TerminalScreenId = n);
            }
        }
    }

}
