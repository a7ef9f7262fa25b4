/*
 * Splits parent-child records into top-level parents and the rest, then maps each remaining record
 * to its top ancestor. It walks the tree with an explicit stack instead of recursion. Records
 * whose chain is broken or loops are left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class ParentChildRelationService : IParentChildRelationService
    {
        /// <summary>
        /// A null parentIdOfTopParent matches records whose ParentId is null. Every other record is
        /// returned by GetChilds, so the two lists split the input between them.
        /// </summary>
        public List<TRelation> GetTopParents<TRelation>(IEnumerable<TRelation> entities, Guid? parentIdOfTopParent)
            where TRelation : IParentChildRelation
        {
            return entities
                .Where(w => w.ParentId == parentIdOfTopParent)
                .ToList();
        }

        public List<TRelation> GetChilds<TRelation>(IEnumerable<TRelation> entities, Guid? parentIdOfTopParent)
            where TRelation : IParentChildRelation
        {
            return entities
                .Where(w => w.ParentId != parentIdOfTopParent)
                .ToList();
        }

        /// <summary>
        /// For example, with top parent T, A under T and B under A: popping B finds A unresolved,
        /// so B and then A are pushed back. A maps to T, then B maps to T through A's entry, and
        /// the result is {A: T, B: T}. Records with no parent, a missing parent, or a parent in a
        /// cycle are never added.
        /// </summary>
        public Dictionary<Guid, Guid> GetEntityIdToTopParentIdDictionary<TRelation>(List<TRelation> childs, List<TRelation> topParents)
            where TRelation : IParentChildRelation
        {
            var stack = new Stack<IParentChildRelation>();
            childs.ForEach(child => stack.Push(child));
            var dict = new Dictionary<Guid, Guid>();
            var unresolved = new HashSet<Guid>();
            var waiting = new HashSet<Guid>();

            while (stack.Any())
            {
                IParentChildRelation currentEntity = stack.Pop();
                // This skips repeat visits. It also keeps dict.Add from throwing when a record is
                // pushed again, or when duplicate Ids appear.
                if (dict.ContainsKey(currentEntity.Id) || unresolved.Contains(currentEntity.Id))
                {
                    continue;
                }

                if (!currentEntity.ParentId.HasValue)
                {
                    unresolved.Add(currentEntity.Id);
                    continue;
                }

                TRelation topParent = topParents.FirstOrDefault(relation => relation.Id.Equals(currentEntity.ParentId.Value));
                if (topParent != null)
                {
                    dict.Add(currentEntity.Id, topParent.Id);
                    continue;
                }

                if (dict.TryGetValue(currentEntity.ParentId.Value, out Guid parentId))
                {
                    dict.Add(currentEntity.Id, parentId);
                    continue;
                }

                var parent = childs.FirstOrDefault(relation => relation.Id.Equals(currentEntity.ParentId.Value));
                // A parent that is already waiting means the walk has looped back onto the current
                // chain, so the record is marked unresolved.
                if (parent == null || unresolved.Contains(parent.Id) || waiting.Contains(parent.Id))
                {
                    unresolved.Add(currentEntity.Id);
                    continue;
                }

                // This catches a two-record loop directly, where the parent points back at the
                // current record.
                if (parent.ParentId != null
                    && parent.ParentId.Value.Equals(currentEntity.Id))
                {
                    unresolved.Add(currentEntity.Id);
                    continue;
                }

                // The current record goes back under its parent, so the parent is resolved first.
                // When the current record is popped again, the dict lookup above succeeds.
                waiting.Add(currentEntity.Id);
                stack.Push(currentEntity);
                stack.Push(parent);
            }

            return dict;
        }
    }
}
