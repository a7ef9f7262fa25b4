/*
 * Persists settings rows and publishes SettingsChangedEvent after each Insert or Update made
 * through this repository, so subscribers see the stored state.
 */
using Unity;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Utils;

namespace ralsaLio.Repositories
{
    public class SettingsRepository : RepositoryBase<Settings>
    {
        [InjectionConstructor]
        public SettingsRepository() : base() { }

        public SettingsRepository(DatabaseConnection connection) : base(connection) { }

        public Settings GetActiveCompanySettings()
        {
            // vzdy vraci jednu polozku -> pri vytvoreni firmy se tato polozka vytvori
            return GetQuery().FirstOrDefault();
        }

        public override Settings Insert(Settings entity)
        {
            // Publishing waits for the base insert. If that throws, no event is sent.
            var settings = base.Insert(entity);

            EventSystem.Publish<SettingsChangedEvent>();

            return settings;
        }

        public override Settings Update(Settings entity)
        {
            var settings = base.Update(entity);

            EventSystem.Publish<SettingsChangedEvent>();

            return settings;
        }

        public void SetIsWeightEanUsed(bool isUsed)
        {
            // This raw SQL has no WHERE, so it sets the flag on every Settings row. Because it
            // bypasses Update, no change event is published.
            Connection.Execute($"UPDATE {nameof(Settings)} SET {nameof(Settings.IsWeightEanUsed)} = {(isUsed ? 1 : 0)}");
        }
    }
}
