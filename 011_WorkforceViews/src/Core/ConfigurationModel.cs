using System;
using System.Collections.ObjectModel;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Core {
    public delegate void PropertyValidationFailed(object sender, string[] messages);

    public interface IConfigurationModel {
        ReadOnlyCollection<PropertyGroup> Groups { get; }
        event PropertyValidationFailed PropertyValidationFailed;
        bool Validate();
    }

    public enum PropertyEditorType {
        None,
        Boolean,
        String,
        Colour,
        DateTime,
        Date,
        Lookup,
        Integer,
        Currency,
        FileLookup,
        Custom,
        DatabaseLookup
    }
}
