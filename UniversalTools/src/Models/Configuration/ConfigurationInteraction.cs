/*
 * Contract for updating connections, handing text to a UI callback.
 */
using System;

namespace UniversalTools.Models.Configuration
{
    public interface ConfigurationInteraction
    {
        void UpdateConnections(Action<string> uiUpdateCallback);
    }
}
