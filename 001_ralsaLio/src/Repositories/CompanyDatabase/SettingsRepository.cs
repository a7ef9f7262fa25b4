using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Events;
using ralsaLio.Models;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro nastavení
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.CompanyDatabaseRepositoryBase{ralsaLio.Models.Settings}" />
    public class SettingsRepository : CompanyDatabaseRepositoryBase<Settings>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsRepository"/> class.
        /// </summary>
        [InjectionConstructor]
        public SettingsRepository()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsRepository"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public SettingsRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <returns></returns>
        public Settings GetActiveCompanySettings() => GetQuery().FirstOrDefault();

        /// <summary>
        /// Inserts the specified entity.
        /// </summary>
        /// <param name="entity">The settings entity.</param>
        /// <returns></returns>
        public override Settings Insert(Settings entity)
        {
            // The event is published only after the insert has returned, so subscribers reading
            // settings see the stored values. It is not raised if the insert throws.
            var result = base.Insert(entity);
            EventSystem.Publish<SettingsChangedEvent>();

            return result;
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="entity">The settings entity.</param>
        /// <returns></returns>
        public override Settings Update(Settings entity)
        {
            // Every update of settings through this method notifies subscribers, even when no
            // value changed.
            var result = base.Update(entity);
            EventSystem.Publish<SettingsChangedEvent>();

            return result;
        }

        /// <summary>
        /// Sets the IsWeightEanUsed in Settings 
        /// </summary>
        /// <param name="isUsed"></param>
        public void SetIsWeightEanUsed(bool isUsed)
        {
            // This raw update touches every Settings row and does not go through Update, so no
            // SettingsChangedEvent is published.
            Connection.Execute($"UPDATE {nameof(Settings)} SET {nameof(Settings.IsWeightEanUsed)} = {(isUsed ? 1 : 0)}");
        }
    }
}
