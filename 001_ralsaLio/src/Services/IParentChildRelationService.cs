/*
 * Works over entities implementing IParentChildRelation: picks top parents and children relative
 * to an optional parent id, and maps each entity Guid to its top parent's Guid from given child
 * and parent lists.
 */
using ralsaLio.Models;
using System;
using System.Collections.Generic;

namespace ralsaLio.Services
{
    public interface IParentChildRelationService
    {
        List<TRelation> GetTopParents<TRelation>(IEnumerable<TRelation> entities, Guid? parentIdOfTopParent)
           where TRelation : IParentChildRelation;

        List<TRelation> GetChilds<TRelation>(IEnumerable<TRelation> entities, Guid? parentIdOfTopParent)
            where TRelation : IParentChildRelation;

        Dictionary<Guid, Guid> GetEntityIdToTopParentIdDictionary<TRelation>(
            List<TRelation> childs, List<TRelation> topParents)
            where TRelation : IParentChildRelation;
    }
}
