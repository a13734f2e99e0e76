/*
 * Turns each loaded plugin model into a kind record that a designer can show, and answers lookups
 * over the resulting list. Category and model type are read by reflection with fixed fallbacks.
 * The model's parameters, hyperparameters and named input and output mappings are copied into
 * schema lists, and type strings pass through NormalizeType. GetById, GetCategories and
 * GetKindsByCategory work only on the list passed to them and keep no state. Both grouping and
 * filtering treat an empty category as "General", so the two agree on which kinds belong together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ML.SDK.Models;

namespace Designer.Modules.MachineLearning.Models
{
    /// <summary>
    /// Catalog of predefined model kinds: capabilities, categories, and schemas.
    /// Kinds are derived from the loaded IModel list (ML.SDK.Models). Schema (local) classes
    /// ModelKindParameterDef, ModelKindInputDef, ModelKindOutputDef use DisplayName and Default.
    /// </summary>
    public static class ModelKindCatalog
    {
        /// <summary>Derives ModelKind list from the same IEnumerable&lt;IModel&gt; used by the ML module.</summary>
        public static IReadOnlyList<ModelKind> GetKindsFromLoadedModels(IEnumerable<IModel> models)
        {
            // Kinds keep the order of the input models, and models that share a name each yield
            // their own kind.
            var list = new List<ModelKind>();
            foreach (var m in models)
            {
                // Reflection on the runtime type means a model class with no public property of
                // these names gets "General" and "Regression".
                var category = GetOptionalStringProperty(m, "Category", "General");
                var modelType = GetOptionalStringProperty(m, "ModelType", "Regression");
                // Every schema list is created here, so a kind never has null lists even when the
                // model supplies nothing; the source, output and data-format fields are the same
                // for every kind.
                var kind = new ModelKind
                {
                    Id = m.Name,
                    DisplayName = m.Name,
                    Description = m.Description ?? string.Empty,
                    Category = category,
                    ModelType = modelType,
                    Source = "Plugin",
                    OutputSchema = "SingleNumeric",
                    TrainedDataFormat = "ML.NET.zip",
                    ParameterSchema = new List<ModelKindParameterDef>(),
                    HyperParameterSchema = new List<ModelKindParameterDef>(),
                    InputSchemaDefinitions = new List<ModelKindInputDef>(),
                    OutputSchemaDefinitions = new List<ModelKindOutputDef>()
                };
                // A null collection leaves the matching schema list empty rather than failing.
                if (m.Parameters != null)
                {
                    foreach (var p in m.Parameters)
                    {
                        // The display name falls back to the key when the description is empty,
                        // and the default is the model's current value as given.
                        kind.ParameterSchema.Add(new ModelKindParameterDef
                        {
                            Key = p.Name,
                            DisplayName = string.IsNullOrEmpty(p.Description) ? p.Name : p.Description,
                            Type = NormalizeType(p.Type),
                            Default = p.Value
                        });
                    }
                }
                if (m.HyperParameters != null)
                {
                    foreach (var hp in m.HyperParameters)
                    {
                        kind.HyperParameterSchema.Add(new ModelKindParameterDef
                        {
                            Key = hp.Name,
                            DisplayName = string.IsNullOrEmpty(hp.Description) ? hp.Name : hp.Description,
                            Type = NormalizeType(hp.Type),
                            Default = hp.Value
                        });
                    }
                }
                if (m.InputMappings != null)
                {
                    foreach (var im in m.InputMappings)
                    {
                        // Mappings with no input name are skipped so no key is empty; for example,
                        // InputName "temp" with an empty DataSourceName gives DisplayName "temp".
                        if (!string.IsNullOrEmpty(im.InputName))
                            kind.InputSchemaDefinitions.Add(new ModelKindInputDef
                            {
                                Key = im.InputName,
                                DisplayName = string.IsNullOrEmpty(im.DataSourceName) ? im.InputName : im.DataSourceName
                            });
                    }
                }
                if (m.OutputMappings != null)
                {
                    foreach (var om in m.OutputMappings)
                    {
                        // The same rule as for inputs: unnamed outputs are dropped, and the data
                        // source name is shown when present.
                        if (!string.IsNullOrEmpty(om.OutputName))
                            kind.OutputSchemaDefinitions.Add(new ModelKindOutputDef
                            {
                                Key = om.OutputName,
                                DisplayName = string.IsNullOrEmpty(om.DataSourceName) ? om.OutputName : om.DataSourceName
                            });
                    }
                }
                list.Add(kind);
            }
            return list;
        }

        private static string GetOptionalStringProperty(IModel model, string propertyName, string fallback)
        {
            try
            {
                // Type.GetProperty(string) throws AmbiguousMatchException when more than one
                // property has this name, and a throwing getter also lands in the catch, so any
                // failure yields the fallback.
                var prop = model.GetType().GetProperty(propertyName);
                var value = prop?.GetValue(model)?.ToString();
                // Whitespace-only text counts as missing; otherwise the value is trimmed, so "
                // Vision " becomes "Vision".
                return string.IsNullOrWhiteSpace(value) ? fallback : value!.Trim();
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>Normalizes SDK property type strings to property-grid friendly type keys.</summary>
        public static string NormalizeType(string? type)
        {
            if (string.IsNullOrWhiteSpace(type))
                return "string";
            // Matching ignores case and surrounding spaces: " Int32 " becomes "int32" and maps to
            // "integer".
            var t = type.Trim().ToLowerInvariant();
            if (t == "int" || t == "int32")
                return "integer";
            if (t == "float" || t == "double" || t == "number")
                return "number";
            if (t == "bool" || t == "boolean")
                return "boolean";
            // Unmatched types keep their original casing, only trimmed, so "Single" is returned as
            // "Single".
            return type.Trim();
        }

        public static ModelKind? GetById(IReadOnlyList<ModelKind> kinds, string? id)
        {
            // A null or empty id returns null without scanning the list.
            if (string.IsNullOrEmpty(id))
                return null;
            // Ids are matched case-insensitively, and the first match in list order wins.
            return kinds.FirstOrDefault(k => string.Equals(k.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Return the distinct category names in the kind list (for grouping).</summary>
        public static IReadOnlyList<string> GetCategories(IReadOnlyList<ModelKind> kinds)
        {
            // Distinct and OrderBy use the default string comparers, so "Vision" and "vision" are
            // listed separately, while the filter below matches both.
            return kinds
                .Select(k => string.IsNullOrEmpty(k.Category) ? "General" : k.Category)
                .Distinct()
                .OrderBy(c => c)
                .ToList();
        }

        /// <summary>Return kinds filtered by category; null/empty or "All" returns all kinds.</summary>
        public static IReadOnlyList<ModelKind> GetKindsByCategory(IReadOnlyList<ModelKind> kinds, string? categoryFilter)
        {
            // The input list itself is returned, not a copy.
            if (string.IsNullOrWhiteSpace(categoryFilter) || string.Equals(categoryFilter, "All", StringComparison.OrdinalIgnoreCase))
                return kinds;
            return kinds
                .Where(k => string.Equals(string.IsNullOrEmpty(k.Category) ? "General" : k.Category, categoryFilter, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }
    }
}
