/*
 * Declares storage of ICode entries grouped under a master id, with whole and active lists per
 * master.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ICodeManager
    {
        Collection<ICode> RetrieveList(Guid masterId);
        Collection<ICode> RetrieveMasterList(bool isStatic);
        /// <summary>
        /// Update and Insert both take an int sequence with the code, while Delete and IsLinked
        /// need only the code's own id.
        /// </summary>
        void Update(Guid masterId, ICode code, int sequence);
        void Insert(Guid masterId, ICode code, int sequence);
        void Delete(Guid id);
        bool IsLinked(Guid id);
        Collection<ICode> RetrieveActiveList(Guid masterId);
        IEnumerable<ICode> RetrieveList(string masterCodeDescription);
    }
}
