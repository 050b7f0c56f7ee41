/*
 * Decides whether one id pair is accepted for the requested type's Guid.
 */
using System;
using System.Collections.Generic;

namespace ALPEdiusShareServer
{
    delegate bool ItemAuthorizer(KeyValuePair<Guid, string> idItem, Guid guidType);
}
