/*
 * Supplies two small event payloads, a bitmap holder and a timing record, and an exception
 * hierarchy rooted at SELLARIOExceptions. The derived exceptions attach context to the failure:
 * the list of entities that failed calculation, the entity type that had no match, or the type and
 * identifier of a registered entity. Each constructor forwards the message and inner exception to
 * the base and then stores its own fields.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

// ReSharper disable ConvertToAutoProperty
// ReSharper disable BuiltInTypeReferenceStyle

namespace DrasaVan.Notification
{
    public class ImageEventArg
    {
        public System.Drawing.Bitmap Bitmap { get; set; }
    }

    public class TimeEventArg
    {
        /// <summary>
        /// The three times are independent setters; ElapsedTime is not computed from StartTime and
        /// EndTime, so senders set it themselves.
        /// </summary>
        public long EndTime { get; set; }
        public long StartTime { get; set; }
        public long ElapsedTime { get; set; }
    }

    #region exceptions

    public class SELLARIOExceptions : Exception
    {
        public SELLARIOExceptions()
        {
        }

        public SELLARIOExceptions(string message) : base(message)
        {
        }

        public SELLARIOExceptions(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class CalculatingEntityException : SELLARIOExceptions
    {
        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show through the
        /// exception.
        /// </summary>
        public List<ComputableEntity> EntityErrorList;

        public CalculatingEntityException(string message, List<ComputableEntity> entities) : base(message)
        {
            EntityErrorList = entities;
        }
    }

    public class NoEntityFoundException : SELLARIOExceptions
    {
        public EntityType EntityType;

        /// <summary>
        /// Without a message, the base Exception supplies its default text.
        /// </summary>
        public NoEntityFoundException(EntityType entityType)
        {
            EntityType = entityType;
        }

        public NoEntityFoundException(EntityType entityType, string message) : base(message)
        {
            EntityType = entityType;
        }

        /// <summary>
        /// The inner exception is typed SystemException, so other Exception subclasses cannot be
        /// wrapped through this overload.
        /// </summary>
        public NoEntityFoundException(EntityType entityType, string message, SystemException innerException) : base(
            message, innerException)
        {
            EntityType = entityType;
        }
    }

    public class RegisteredEntityException : SELLARIOExceptions
    {
        public EntityType EntityType;
        public string UniqueId;

        public RegisteredEntityException(EntityType entityType, string id)
        {
            EntityType = entityType;
            UniqueId = id;
        }

        public RegisteredEntityException(EntityType entityType, string id, string message) : base(message)
        {
            EntityType = entityType;
            UniqueId = id;
        }

        public RegisteredEntityException(EntityType entityType, string id, string message, SystemException innerException)
            : base(message, innerException)
        {
            EntityType = entityType;
            UniqueId = id;
        }
    }

    public class DummyException : SELLARIOExceptions
    {
        public DummyException(string message) : base(message)
        {
        }
    }

    #endregion
}
