using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ralsaLio.Constants;
using Velsara.Common.Extensions;

namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Filter of a document list: date and amount ranges and the synchronization states to show.
    /// A new filter holds nothing until Initialize sets the defaults (no ranges, every state
    /// shown). Filters are saved and copied as JSON, so every setting is a public property.
    /// </summary>
    public abstract class DocumentFilterBase : EntityWithPropertyChangedNotification
    {
        private DateTime? dateFrom;
        private DateTime? dateTo;
        private decimal? amountFrom;
        private decimal? amountTo;
        private bool synchronized;
        private bool synchronizedAndConfirmed;
        private bool synchronizedWithWarning;
        private bool errorAndNotSynchronized;

        /// <summary>
        /// First day shown; the time of day is not used.
        /// </summary>
        public DateTime? DateFrom
        {
            get => dateFrom;
            set => SetProperty(ref dateFrom, value);
        }

        /// <summary>
        /// Last day shown, the whole day included; the time of day is not used.
        /// </summary>
        public DateTime? DateTo
        {
            get => dateTo;
            set => SetProperty(ref dateTo, value);
        }

        public decimal? AmountFrom
        {
            get => amountFrom;
            set => SetProperty(ref amountFrom, value);
        }

        public decimal? AmountTo
        {
            get => amountTo;
            set => SetProperty(ref amountTo, value);
        }

        public bool Synchronized
        {
            get => synchronized;
            set => SetProperty(ref synchronized, value);
        }

        public bool SynchronizedAndConfirmed
        {
            get => synchronizedAndConfirmed;
            set => SetProperty(ref synchronizedAndConfirmed, value);
        }

        public bool SynchronizedWithWarning
        {
            get => synchronizedWithWarning;
            set => SetProperty(ref synchronizedWithWarning, value);
        }

        public bool ErrorAndNotSynchronized
        {
            get => errorAndNotSynchronized;
            set => SetProperty(ref errorAndNotSynchronized, value);
        }

        /// <summary>
        /// True when the filter holds the values Initialize gives.
        /// </summary>
        [JsonIgnore]
        public bool IsDefault
        {
            get
            {
                var defaultFilter = (DocumentFilterBase)Activator.CreateInstance(GetType());
                defaultFilter.Initialize();
                return Equals(defaultFilter);
            }
        }

        public virtual void Initialize()
        {
            DateFrom = null;
            DateTo = null;
            AmountFrom = null;
            AmountTo = null;
            Synchronized = true;
            SynchronizedAndConfirmed = true;
            SynchronizedWithWarning = true;
            ErrorAndNotSynchronized = true;
        }

        public void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// The conditions for the document table of TDocument, to be joined with AND. A setting
        /// that lets every document through gives no condition.
        /// </summary>
        public virtual IEnumerable<FilterWhereSubcondition> GetFilterWhereSubconditions<TDocument>()
        {
            if (DateFrom != null)
                yield return new FilterWhereSubcondition($"Date >= {new DateTimeOffset(DateFrom.Value.Date).UtcTicks}", true);

            if (DateTo != null)
                yield return new FilterWhereSubcondition($"Date < {new DateTimeOffset(DateTo.Value.Date.AddDays(1)).UtcTicks}", true);

            if (AmountFrom != null)
                yield return new FilterWhereSubcondition($"TotalPrice >= {AmountFrom.Value.ToString(CultureInfo.InvariantCulture)}", true);

            if (AmountTo != null)
                yield return new FilterWhereSubcondition($"TotalPrice <= {AmountTo.Value.ToString(CultureInfo.InvariantCulture)}", true);

            var syncStatuses = new List<SyncStatusEnum>();
            if (Synchronized)
                syncStatuses.Add(SyncStatusEnum.Synchronized);
            if (SynchronizedAndConfirmed)
                syncStatuses.Add(SyncStatusEnum.SynchronizedAndConfirmed);
            if (SynchronizedWithWarning)
                syncStatuses.Add(SyncStatusEnum.SynchronizedWithWarning);
            if (ErrorAndNotSynchronized)
                syncStatuses.AddRange(new[] { SyncStatusEnum.Error, SyncStatusEnum.NotSynchronized });

            if (syncStatuses.Count < Enum.GetValues(typeof(SyncStatusEnum)).Length)
                yield return CreateInSubcondition("PhSyncStatus", syncStatuses.Select(status => (int)status));
        }

        /// <summary>
        /// Column IN (values); with no values the condition matches nothing.
        /// </summary>
        protected FilterWhereSubcondition CreateInSubcondition(string column, IEnumerable<int> values)
        {
            return new FilterWhereSubcondition($"{column} IN ({values.Select(value => value.ToString(CultureInfo.InvariantCulture)).JoinStringsWith(",")})", true);
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Two filters are equal when they are of the same type and all their settings match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null
                && obj.GetType() == GetType()
                && GetSettingProperties().All(property => Equals(property.GetValue(this), property.GetValue(obj)));
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }

        private IEnumerable<PropertyInfo> GetSettingProperties()
        {
            return GetType().GetProperties().Where(property => property.CanRead && property.CanWrite);
        }
    }
}
