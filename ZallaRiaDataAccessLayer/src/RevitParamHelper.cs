using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BridaNex;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Reads and writes element parameters, and binds the add-in's shared parameters (the
    /// SELLARIO_* values kept with registered rooms and windows) to the categories that need them.
    /// </summary>
    public static class RevitParamHelper
    {
        private const string SharedParameterFileName = "SELLARIO_SharedParameters.txt";

        /// <summary>Definitions bound in this session, by parameter name.</summary>
        private static Dictionary<string, Definition> sellarioDefinitions = new Dictionary<string, Definition>();

        public static void ResetSELLARIOParameterGUIDs()
        {
            sellarioDefinitions = new Dictionary<string, Definition>();
        }

        public static T GetBuiltInParameterValue<T>(this Element element, BuiltInParameter parameter, T defaultValue = default(T))
        {
            return GetValue(element?.get_Parameter(parameter), defaultValue);
        }

        public static T GetParameterValueFromElement<T>(this Element element, string parameterName, T defaultValue = default(T))
        {
            return GetValue(element?.LookupParameter(parameterName), defaultValue);
        }

        /// <summary>The parameter of the element's type, or of the element when its type lacks it.</summary>
        public static Parameter GetParameterFromFamilyType(Element element, BuiltInParameter parameter)
        {
            if (element == null)
                return null;
            var type = element.Document.GetElement(element.GetTypeId());
            return type?.get_Parameter(parameter) ?? element.get_Parameter(parameter);
        }

        public static bool SetBuiltInParameterForElement<T>(Element element, BuiltInParameter parameter, T value)
        {
            return SetValue(element?.get_Parameter(parameter), value);
        }

        public static bool SetParameterForElement<T>(Element element, string parameterName, T value)
        {
            return SetValue(element?.LookupParameter(parameterName), value);
        }

        /// <summary>
        /// Binds the shared parameter to the category, as an instance or type parameter. A
        /// parameter already bound under the name must be of the same type; its binding is widened
        /// to the category. A new definition is made in the add-in's shared parameter file.
        /// </summary>
        public static bool BindSharedParameter(Document document, Category category, string parameterType, string groupName, string parameterName,
            bool isInstance, bool canBeEmpty, bool userModify)
        {
            try
            {
                var bindings = document.ParameterBindings;
                // Definitions bound earlier in the session are found without walking the bindings.
                if (!sellarioDefinitions.TryGetValue(parameterName, out var definition) || !bindings.Contains(definition))
                    definition = null;
                var iterator = bindings.ForwardIterator();
                while (definition == null && iterator.MoveNext())
                {
                    if (iterator.Key.Name == parameterName)
                    {
                        definition = iterator.Key;
                        break;
                    }
                }

                if (definition != null)
                {
                    if (!RevitBaseDal.RevitVersionHandler.IsDefinitionParameterTypeSameAs(definition, parameterType))
                        return false;
                    var existing = (ElementBinding)bindings.get_Item(definition);
                    sellarioDefinitions[parameterName] = definition;
                    if (existing.Categories.Contains(category))
                        return true;
                    existing.Categories.Insert(category);
                    return bindings.ReInsert(definition, existing);
                }

                var app = document.Application;
                if (string.IsNullOrWhiteSpace(app.SharedParametersFilename) || !File.Exists(app.SharedParametersFilename))
                {
                    var file = Path.Combine(Helper.GetConfigFolder(), SharedParameterFileName);
                    if (!File.Exists(file))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllText(file, string.Empty);
                    }
                    app.SharedParametersFilename = file;
                }

                var definitionFile = app.OpenSharedParameterFile();
                var group = definitionFile.Groups.get_Item(groupName) ?? definitionFile.Groups.Create(groupName);
                definition = group.Definitions.get_Item(parameterName);
                if (definition == null)
                {
                    var options = RevitBaseDal.RevitVersionHandler.CreateExternalDefinitionOptions(parameterType, parameterName) as ExternalDefinitionCreationOptions;
                    if (options == null)
                        return false;
                    options.UserModifiable = userModify;
                    options.HideWhenNoValue = canBeEmpty;
                    definition = group.Definitions.Create(options);
                }

                var categories = app.Create.NewCategorySet();
                categories.Insert(category);
                ElementBinding binding = isInstance ? (ElementBinding)app.Create.NewInstanceBinding(categories) : app.Create.NewTypeBinding(categories);
                sellarioDefinitions[parameterName] = definition;
                return bindings.Insert(definition, binding);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Failed to bind shared parameter " + parameterName);
                return false;
            }
        }

        /// <summary>Takes the bindings of the named shared parameters off the model, with their values.</summary>
        public static void RemoveSharedParametersFromModel(Document document, List<string> parameterNames)
        {
            var bindings = document.ParameterBindings;
            var toRemove = new List<Definition>();
            var iterator = bindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                if (parameterNames.Contains(iterator.Key.Name))
                    toRemove.Add(iterator.Key);
            }
            foreach (var definition in toRemove)
            {
                bindings.Remove(definition);
                sellarioDefinitions.Remove(definition.Name);
            }
        }

        private static T GetValue<T>(Parameter parameter, T defaultValue)
        {
            if (parameter == null || !parameter.HasValue)
                return defaultValue;
            object value;
            switch (parameter.StorageType)
            {
                case StorageType.String: value = parameter.AsString(); break;
                case StorageType.Integer: value = parameter.AsInteger(); break;
                case StorageType.Double: value = parameter.AsDouble(); break;
                case StorageType.ElementId: value = parameter.AsElementId(); break;
                default: return defaultValue;
            }
            if (value == null)
                return defaultValue;
            if (value is T typed)
                return typed;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        private static bool SetValue<T>(Parameter parameter, T value)
        {
            if (parameter == null || parameter.IsReadOnly)
                return false;
            object v = value;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            switch (parameter.StorageType)
            {
                case StorageType.String: return parameter.Set(v == null ? string.Empty : Convert.ToString(v, culture));
                case StorageType.Integer: return parameter.Set(Convert.ToInt32(v, culture));
                case StorageType.Double: return parameter.Set(Convert.ToDouble(v, culture));
                case StorageType.ElementId: return v is ElementId id && parameter.Set(id);
                default: return false;
            }
        }
    }
}
