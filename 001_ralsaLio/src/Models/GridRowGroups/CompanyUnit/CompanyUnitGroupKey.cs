/*
 * Identifies the group a company unit belongs to and supplies the group's display Title;
 * AutoMapper builds it from the unit's matching properties. Equality uses only sync type, user id,
 * server address and port. The user's full name is display data loaded on demand and is left out
 * of both mapping and equality.
 */
using System;
using AutoMapper;
using AutoMapper.Configuration.Annotations;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Xml;
using Prism.Mvvm;

namespace ralsaLio.Models.GridRowGroups.CompanyUnit
{
    [AutoMap(typeof(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit))]
    public class CompanyUnitGroupKey : BindableBase, IEquatable<CompanyUnitGroupKey>
    {
        private string mphUserFullName;

        public SyncTypeEnum SyncType { get; set; }

        public Guid? MphUserId { get; set; }

        [Ignore]
        public string MphUserFullName
        {
            get
            {
                if (!MphUserId.HasValue)
                {
                    return string.Empty;
                }

                // The name is fetched from the repository on first read and cached. If the lookup
                // yields null, the field stays null and the next read queries again.
                return mphUserFullName ??=
                    ContainerProvider.Resolve<MphUserRepository>().Get(MphUserId.Value)?.FullName;
            }
            set
            {
                if (mphUserFullName == value)
                {
                    return;
                }

                mphUserFullName = value;
                // Only Title is announced, because it embeds the name.
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string MServerAddress { get; set; }

        public int? MServerPort { get; set; }

        public string Title
        {
            get
            {
                switch (SyncType)
                {
                    case SyncTypeEnum.MServer:
                        // A missing port is passed as 0 through GetValueOrDefault.
                        return $"{Strings.MServer} - {SynchronizationHelper.GetMServerUri(MServerAddress, MServerPort.GetValueOrDefault())}";
                    case SyncTypeEnum.Package:
                        return $"{Strings.Packages}";
                    case SyncTypeEnum.MPohoda:
                        return $"{Strings.Mph} - {MphUserFullName}";
                    default:
                        // Any SyncType without a case here throws when Title is read.
                        throw new EnumValueNotImplementedException<SyncTypeEnum>(SyncType);
                }
            }
        }

        public bool Equals(CompanyUnitGroupKey other)
        {
            if (other == null)
            {
                return false;
            }

            return SyncType == other.SyncType
                   && MphUserId == other.MphUserId
                   && MServerAddress == other.MServerAddress
                   && MServerPort == other.MServerPort;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CompanyUnitGroupKey);
        }

        public override int GetHashCode()
        {
            // Every key returns the same hash code, which stays consistent with Equals, so hash
            // lookups and GroupBy decide entirely through Equals.
            return 0;
        }
    }
}
