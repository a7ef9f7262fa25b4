/*
 * Holds one message attached to an API payload, with a code and a typed Data value. The
 * IAdditionalInfo.Data view lets code that doesn't know T read or set the payload.
 */
using System;

namespace ralsaLio.Api.Models.AdditionalInformation
{
    public class AdditionalInfo<T> : IAdditionalInfo
    {
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets info type.
        /// <see cref="AdditionalInfoType"/>
        /// </summary>
        public virtual string Type => AdditionalInfoType.Info;

        public string Code { get; set; }

        public string ExceptionType => Code;

        object IAdditionalInfo.Data
        {
            get => Data;
            set
            {
                // A null value is rejected too, because `null is T` is false for any T.
                if (!(value is T))
                {
                    throw new Exception("Invalid data type");
                }
                Data = (T)value;
            }
        }

        public T Data { get; set; }
    }
}
