/*
 * Provides a list of IAdditionalInfo with lookups and removals filtered by type. Items are first
 * narrowed to those whose runtime type is T, then matched by the predicate.
 */
using ralsaLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Api.Models.AdditionalInformation
{
    public class AdditionalInfoList : List<IAdditionalInfo>
    {
        public T GetItem<T>() where T : IAdditionalInfo => GetItem<T>(i => true);

        /// <summary>
        /// Matches Code by ordinal equality, so a null code finds items whose Code is null.
        /// </summary>
        public T GetItem<T>(string code) where T : IAdditionalInfo => GetItem<T>(i => i.Code == code);

        /// <summary>
        /// Returns default(T), which is null for class types, when nothing matches.
        /// </summary>
        public T GetItem<T>(Func<T, bool> predicate) where T : IAdditionalInfo => GetItems(predicate)
            .FirstOrDefault();

        public IEnumerable<T> GetItems<T>(Func<T, bool> predicate) where T : IAdditionalInfo =>
            this.OfType<T>().Where(predicate);

        public void RemoveItems<T>() where T : IAdditionalInfo => RemoveItems<T>(i => true);

        public void RemoveItems<T>(Func<T, bool> predicate) where T : IAdditionalInfo =>
            GetItems(predicate).ToList().ForEach(i => Remove(i));
    }
}
