/*
 * Applies one response XML to entities that are already loaded. For each response pack item, it
 * finds the entity whose Id equals the item's id attribute, reads the item's state and details,
 * and updates the counters in the shared result detail. Matched entities are collected and written
 * back in one UpdateAll call at the end. Subclasses supply GetEntityElement and override the hooks
 * that set statuses and record details; by default the hooks leave entities unchanged.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ralsaLio.Xml
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class ResponseManagerHelperBase<TEntity, TEntityRepository> : IResponseManagerHelper<TEntity, TEntityRepository>
        where TEntity : EntityBase, new()
        where TEntityRepository : CompanyDatabaseRepositoryBase<TEntity>
    {
        /// <summary>
        /// May return null; the pack item's own state attribute is then checked instead.
        /// </summary>
        protected abstract XElement GetEntityElement(XElement entityResponse);

        public virtual void ProcessResponse(XDocument xResponse, List<TEntity> entityList, TEntityRepository entityRepository, SynchronizationResultDetail synchronizationResultDetail)
        {
            var entityListToSave = new List<TEntity>();
            var packItemListOfDocument = xResponse.Descendants(CommonXmlName.RspResponsePackItem);
            foreach (var packItemElementOfDocument in packItemListOfDocument)
            {
                // The cast throws if the attribute is missing or not a GUID, which aborts the
                // response before UpdateAll saves anything.
                Guid entityGuid = (Guid)packItemElementOfDocument.Attribute("id");
                // Pack items whose id matches no loaded entity are skipped and not counted.
                var entity = entityList.Find(i => i.Id == entityGuid);
                if (entity != null)
                {
                    var objectResponse = GetEntityElement(packItemElementOfDocument);
                    if (objectResponse != null)
                    {
                        var status = (string)objectResponse.Attribute("state"); //ok - error

                        // States other than "ok" and "error" neither count nor save the entity.
                        if (status == "ok")
                        {
                            var responseDetailList = objectResponse.Descendants(GetResponseXNameAttributteOfInterest()).ToList();
                            // If the hook removes every detail, the item counts as a clean
                            // success.
                            responseDetailList = RemoveIgnoredWarnings(responseDetailList);

                            if (!responseDetailList.Any())
                            {
                                SetPhSyncStatusToSynchronizedAndConfirmed(entity);
                                synchronizationResultDetail.SynchronizedSuccesfullyCount++;
                            }
                            else
                            {
                                entityListToSave.Add(ProcessResponseDetailsToEntity(entity, SyncStatusEnum.SynchronizedWithWarning, responseDetailList, synchronizationResultDetail));
                                synchronizationResultDetail.SynchronizedWithWarningIds.Add(entityGuid);
                            }
                            // Runs in both the clean and the warning case, so a status set by
                            // SetPhSyncStatusToSynchronizedAndConfirmed is persisted.
                            entityListToSave.Add(entity);
                        }
                        else if (status == "error")
                        {
                            // The error branch always reads RdcDetail, whatever
                            // GetResponseXNameAttributteOfInterest returns. The entity is saved
                            // only when details exist, but the error is always counted.
                            var responseDetailList = objectResponse.Descendants(CommonXmlName.RdcDetail).ToList();
                            if (responseDetailList.Any())
                            {
                                entityListToSave.Add(ProcessResponseDetailsToEntity(entity, SyncStatusEnum.Error, responseDetailList, synchronizationResultDetail));
                            }
                            synchronizationResultDetail.SynchronizedWithErrorCount++;
                        }
                    }
                    else if ((string)packItemElementOfDocument.Attribute("state") == "error")
                    {
                        //error
                        ProcessErrorResponseState(synchronizationResultDetail, entity, packItemElementOfDocument);
                        // A pack-level error saves and counts the entity even without detail
                        // elements.
                        entityListToSave.Add(entity);
                        synchronizationResultDetail.SynchronizedWithErrorCount++;
                    }
                }
            }

            // One batch update runs per response; it also runs with an empty list when nothing
            // matched.
            entityRepository.UpdateAll(entityListToSave);
        }

        /// <summary>
        /// Overrides change which elements count as warnings, but only for "ok" responses.
        /// </summary>
        protected virtual XName GetResponseXNameAttributteOfInterest()
        {
            return CommonXmlName.RdcDetail;
        }

        protected virtual void SetPhSyncStatusToSynchronizedAndConfirmed(TEntity entity)
        {
            //intentionally left blank - should be overriden by concrete implementations
        }

        protected virtual void ProcessErrorResponseState(SynchronizationResultDetail synchronizationResultDetail, TEntity entity, XElement entityResponse)
        {
            //intentionally left blank - should be overriden by concrete implementations
        }

        protected virtual TEntity ProcessResponseDetailsToEntity(TEntity entity, SyncStatusEnum status, IEnumerable<XElement> responseDetails, SynchronizationResultDetail synchronizationResultItem)
        {
            return entity;
        }

        /// <summary>
        /// The default keeps every detail, so any detail on an "ok" response becomes a warning.
        /// </summary>
        protected virtual List<XElement> RemoveIgnoredWarnings(List<XElement> responseDetails)
        {
            return responseDetails;
        }
    }
}
