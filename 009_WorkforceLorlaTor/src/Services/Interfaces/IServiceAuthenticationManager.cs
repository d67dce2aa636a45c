/*
 * Stores, looks up, lists and deletes ServiceAuthentication records by Guid id or by username, and
 * checks a username and password pair, reporting the outcome only as a bool.
 */
using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IServiceAuthenticationManager
    {
        bool            Authenticate(string username, string password);
        void            Persist(ServiceAuthentication authentication);
        ServiceAuthentication Retrieve(Guid id);
        ServiceAuthentication Retrieve(string username);
        void            Delete(Guid id);
        IEnumerable<ServiceAuthentication> RetrieveList();
    }
}
