/*
 * Stores the state of one terminal screen as JSON text and converts it to and from a typed object.
 */
using System.Text.Json;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalState : BaseDbEntity
    {
        public Guid? TerminalId { get; set; }
        public Guid? TerminalScreenId { get; set; }
        public string State { get; set; } = string.Empty;

        public Terminal Terminal { get; set; }
        public TerminalScreen TerminalScreen { get; set; }

        /// <summary>
        /// Blank text, JSON null or any parse failure all give a new T, so stored state that no
        /// longer fits T is dropped without an error.
        /// </summary>
        public T GetState<T>() where T : class, new()
        {
            if (string.IsNullOrWhiteSpace(State))
            {
                return new T();
            }

            try
            {
                return JsonSerializer.Deserialize<T>(State) ?? new T();
            }
            catch
            {
                return new T();
            }
        }

        /// <summary>
        /// Replaces the whole JSON text; nothing is merged with the old state.
        /// </summary>
        public void SetState<T>(T typedState)
        {
            State = JsonSerializer.Serialize(typedState);
        }
    }
}
