/*
 * Converts a file-selection settings record and a pairing policy to and from one indented JSON
 * document. Export builds a JObject member by member, omitting unset selection values and always
 * writing the Pairing block. Import parses the text into Json.NET tokens and walks them top-down
 * through ReadPairing, ReadRule, ReadSelector, ReadConditions and ReadTarget. These readers share
 * one error list and report unknown or wrongly typed members instead of stopping at the first one,
 * so a single import can show many problems. Import returns the parsed settings only when that
 * list stays empty and PairingPolicyValidator reports no issues; otherwise the result holds the
 * empty selection and no policy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>A candidate's file-selection filters plus its pairing policy: the two blocks an operator
/// hand-edits, as ONE flat JSON document. PascalCase at the root (the operator-facing selection keys),
/// camelCase inside <c>Pairing</c> (the policy's transport keys), which parse into
/// <see cref="ExternalDataPairingSettings"/>. This type owns the pure JSON transform in both
/// directions.</summary>
internal static class PairingPolicyJson
{
    /// <summary>
    /// Key of the single root member that holds the policy; it is the only root name the root check
    /// accepts outside SelectionKeys.
    /// </summary>
    private const string PairingKey = "Pairing";

    /// <summary>The root (file-selection) key set, in the document's canonical order: FileMask,
    /// FileExclude, FolderRegexMask, FolderRegexExclude, FileRegexMask, FileRegexExclude,
    /// DateCreatedMin, DateCreatedMax, MaxFileSizeBytes - matching <see cref="PairingFileSelectionSettings"/>.
    /// Dates round-trip ISO-8601 (<c>o</c>); a null member is omitted.</summary>
    internal static string Export(PairingFileSelectionSettings selection, ExternalDataPairingSettings? pairing)
    {
        // Formatting.Indented gives the operator a multi-line document to edit; the Pairing block
        // is always present and comes last, after whichever selection members are set.
        return BuildDocument(selection, pairing).ToString(Formatting.Indented);
    }

    /// <summary>Reads an edited document WITHOUT touching any caller state, so a failed import cannot
    /// half-apply. Fail-closed at every level: the root may hold only the nine PascalCase
    /// file-selection keys plus a required <c>Pairing</c> member holding the camelCase policy (version,
    /// targetAllowlist, normalization, resolution, rules - every rule's selector, condition, and
    /// target shapes enforced). <see cref="PairingPolicyValidator.Validate"/> then has the final say;
    /// any issue it reports refuses the import.</summary>
    internal static PairingPolicyImportResult Import(string? json)
    {
        var errors = new List<string>();
        // Null, empty and whitespace-only text all stop here, before the parser runs, so an empty
        // input is never reported as a parser error.
        if (string.IsNullOrWhiteSpace(json))
        {
            errors.Add("There is no JSON to import.");
            return Failure(errors);
        }

        JObject document;
        try
        {
            // DateParseHandling.None keeps date-like strings as String tokens; with the reader's
            // default they would become Date tokens, and ReadOptionalDate's String check would
            // then reject DateCreatedMin and DateCreatedMax.
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            // JObject.Load also throws a JsonReaderException, which is a JsonException, when the
            // root is an array or a scalar, so such input is reported as not valid JSON.
            document = JObject.Load(reader);
        }
        catch (JsonException exception)
        {
            errors.Add("The imported text is not valid JSON: " + exception.Message);
            return Failure(errors);
        }

        // The root holds only the nine file-selection members plus Pairing; anything else is rejected.
        foreach (var name in document.Properties().Select(property => property.Name)
                     .Where(name => name != PairingKey && !SelectionKeys.Contains(name, StringComparer.Ordinal)))
        {
            errors.Add($"The imported JSON has an unrecognized top-level member \"{name}\"; the file-selection members are PascalCase (FileMask, FileExclude, FolderRegexMask, FolderRegexExclude, FileRegexMask, FileRegexExclude, DateCreatedMin, DateCreatedMax, MaxFileSizeBytes) and the policy is the \"Pairing\" block.");
        }

        // Selection members are read even after unknown root members were found, so one failed
        // import lists every problem; this record is returned only on success.
        var selection = new PairingFileSelectionSettings(
            ReadOptionalString(document, "FileMask", "The top-level member", errors),
            ReadOptionalString(document, "FileExclude", "The top-level member", errors),
            ReadOptionalString(document, "FolderRegexMask", "The top-level member", errors),
            ReadOptionalString(document, "FolderRegexExclude", "The top-level member", errors),
            ReadOptionalString(document, "FileRegexMask", "The top-level member", errors),
            ReadOptionalString(document, "FileRegexExclude", "The top-level member", errors),
            ReadOptionalDate(document, "DateCreatedMin", errors),
            ReadOptionalDate(document, "DateCreatedMax", errors),
            ReadOptionalInt64(document, "MaxFileSizeBytes", errors));

        // Pairing is REQUIRED. Export always writes it, so a document without it is a hand edit that
        // dropped the block - refuse it rather than synthesizing a no-op, which would silently discard a
        // policy the operator still assumes is active.
        if (document.Property(PairingKey) is null)
        {
            errors.Add("The imported JSON has no \"Pairing\" block; export in this window writes one next to the PascalCase file-selection members.");
            return Failure(errors);
        }

        // Present-but-malformed still fails closed; an empty rule set remains valid when present.
        if (PropertyValue(document, PairingKey) is not JObject pairingObject)
        {
            // "Pairing": null also lands here: the property exists, so the check above passes, but
            // PropertyValue maps a JSON null to null, which is not a JObject.
            errors.Add("The \"Pairing\" member must be an object.");
            return Failure(errors);
        }

        // ReadPairing appends to this same list, so errors from the root checks above also make it
        // return null; an import with a root-level problem therefore fails even when the Pairing
        // block is well formed.
        var pairing = ReadPairing(pairingObject, errors);
        if (pairing is null || errors.Count > 0)
        {
            // Makes sure a failed result never carries an empty error list.
            if (errors.Count == 0) errors.Add("The imported \"Pairing\" block could not be read.");
            return Failure(errors);
        }

        // At this point the error list is empty, so a validator failure lists only the validator's
        // messages.
        var issues = PairingPolicyValidator.Validate(pairing);
        if (issues.Count > 0)
        {
            errors.AddRange(issues.Select(issue => issue.Message));
            return Failure(errors);
        }

        // On success the error slot gets an empty array, not null.
        return new PairingPolicyImportResult(true, selection, pairing, Array.Empty<string>());
    }

    /// <summary>
    /// Every failure discards the selection already read and returns
    /// PairingFileSelectionSettings.Empty with no policy, so a failed import leaves the caller
    /// nothing to half-apply.
    /// </summary>
    private static PairingPolicyImportResult Failure(IReadOnlyList<string> errors) =>
        new(false, PairingFileSelectionSettings.Empty, null, errors);

    private static JObject BuildDocument(PairingFileSelectionSettings selection, ExternalDataPairingSettings? pairing)
    {
        // JObject keeps insertion order, so the order of these writes is the canonical member
        // order listed on Export.
        var root = new JObject();
        AddIfNotNull(root, "FileMask", selection.FileMask);
        AddIfNotNull(root, "FileExclude", selection.FileExclude);
        AddIfNotNull(root, "FolderRegexMask", selection.FolderRegexMask);
        AddIfNotNull(root, "FolderRegexExclude", selection.FolderRegexExclude);
        AddIfNotNull(root, "FileRegexMask", selection.FileRegexMask);
        AddIfNotNull(root, "FileRegexExclude", selection.FileRegexExclude);
        if (selection.DateCreatedMin is { } dateFrom)
        {
            // The round-trip "o" format includes the offset and fractional seconds, and
            // ReadOptionalDate parses it back with the invariant culture.
            root["DateCreatedMin"] = dateFrom.ToString("o", CultureInfo.InvariantCulture);
        }

        if (selection.DateCreatedMax is { } dateTo)
        {
            root["DateCreatedMax"] = dateTo.ToString("o", CultureInfo.InvariantCulture);
        }

        if (selection.MaxFileSizeBytes is { } maxBytes)
        {
            // Written as a JSON integer, the only token type ReadOptionalInt64 accepts.
            root["MaxFileSizeBytes"] = maxBytes;
        }

        // A null policy is exported as a default-constructed one, so every exported document has
        // the Pairing block and the rules array that Import requires.
        root[PairingKey] = BuildPairing(pairing ?? new ExternalDataPairingSettings());
        return root;
    }

    /// <summary>The policy turned to an ORDERED object, mirroring its schema: the transport version is
    /// resolved via <see cref="PairingPolicyCatalog.ResolvePolicyVersion"/>, <c>ruleId</c> stays explicit
    /// even when empty, capture groups are exactly name + type, and a <c>value</c> transform appears
    /// only when non-whitespace.</summary>
    private static JObject BuildPairing(ExternalDataPairingSettings pairing)
    {
        var allowlist = new JArray();
        // A null allowlist exports as an empty array; typeCode is left out when it is null or
        // whitespace, so a whitespace typeCode does not come back on re-import.
        foreach (var target in pairing.TargetAllowlist ?? Array.Empty<ExternalDataPairingV2TargetSettings>())
        {
            var entry = new JObject { ["kind"] = target.Kind };
            if (!string.IsNullOrWhiteSpace(target.TypeCode))
            {
                entry["typeCode"] = target.TypeCode;
            }

            allowlist.Add(entry);
        }

        var rules = new JArray();
        foreach (var rule in pairing.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>())
        {
            rules.Add(BuildRule(rule));
        }

        // The version is resolved from the rules by PairingPolicyCatalog and does not read
        // pairing.Version. Missing normalization or resolution settings are written out as the
        // modes trimOnlyExact and priorityTiers, so a block imported without them is re-exported
        // with those modes.
        return new JObject
        {
            ["version"] = PairingPolicyCatalog.ResolvePolicyVersion(pairing.Rules),
            ["targetAllowlist"] = allowlist,
            ["normalization"] = new JObject { ["mode"] = pairing.Normalization?.Mode ?? "trimOnlyExact" },
            ["resolution"] = new JObject { ["mode"] = pairing.Resolution?.Mode ?? "priorityTiers" },
            ["rules"] = rules
        };
    }

    private static JObject BuildRule(ExternalDataPairingRuleSettings rule)
    {
        // IsFilter decides the shape; a filter's Priority, Selector and Target are not written
        // even when set, so they do not survive a round trip.
        if (rule.IsFilter)
        {
            // A filter carries only ruleId / kind "filter" / when - no priority, selector, or target.
            var filter = new JObject
            {
                ["ruleId"] = rule.RuleId ?? string.Empty,
                ["kind"] = "filter"
            };
            AppendWhen(filter, rule);
            return filter;
        }

        // Non-filter rules are written without a kind member, so on re-import their Kind is null;
        // a null Priority is written as 0 and a null target as kind "".
        var ruleObject = new JObject
        {
            ["ruleId"] = rule.RuleId ?? string.Empty,
            ["priority"] = rule.Priority ?? 0,
            ["selector"] = BuildSelector(rule.Selector),
            ["target"] = BuildTarget(rule.Target)
        };
        // when is appended after target, so it is the last member of the rule object.
        AppendWhen(ruleObject, rule);
        return ruleObject;
    }

    private static void AppendWhen(JObject ruleObject, ExternalDataPairingRuleSettings rule)
    {
        // Null and empty condition lists both leave when out; ReadConditions reads an absent when
        // as an empty list, so both come back the same way.
        if (rule.When is not { Count: > 0 })
        {
            return;
        }

        var conditions = new JArray();
        foreach (var condition in rule.When)
        {
            // A null EqualsValue is written as an empty string, so it reads back as "" rather than
            // null.
            var entry = new JObject
            {
                ["selector"] = BuildSelector(condition.Selector),
                ["equals"] = condition.EqualsValue ?? string.Empty
            };
            // equals is the implied operator: a blank operator or exactly "equals" is left out and
            // reads back as null, while "Equals" is kept because the comparison is ordinal.
            if (!string.IsNullOrWhiteSpace(condition.Operator)
                && !string.Equals(condition.Operator, "equals", StringComparison.Ordinal))
            {
                entry["operator"] = condition.Operator;
            }

            conditions.Add(entry);
        }

        ruleObject["when"] = conditions;
    }

    /// <summary>The selector kind's exact member set, absent members omitted (a <c>tiffTag</c> without
    /// <c>ifdIndex</c> stays without it); capture groups nest under <c>extract</c>.</summary>
    private static JObject BuildSelector(ExternalDataPairingV2SelectorSettings? selector)
    {
        if (selector is null)
        {
            // A null selector becomes {}; ReadSelector requires a string kind, so this object
            // reports an error when it is read back.
            return new JObject();
        }

        var obj = new JObject { ["kind"] = selector.Kind };
        // Kinds not listed here, such as filename, folder or path, export with kind alone (and the
        // extract below, which every kind may carry), which matches what the reader accepts for them.
        switch (selector.Kind)
        {
            case "dicomTag":
                AddIfNotNull(obj, "keyword", selector.Keyword);
                break;
            case "vixWinField" or "filesystemField" or "identifierCandidate":
                AddIfNotNull(obj, "field", selector.Field);
                break;
            case "tiffTag":
                // Each tiffTag number is written only when set, which matches ReadOptionalInt
                // treating an absent or null member as unset.
                if (selector.Tag is { } tag) obj["tag"] = tag;
                if (selector.IfdIndex is { } ifdIndex) obj["ifdIndex"] = ifdIndex;
                if (selector.Type is { } tiffType) obj["type"] = tiffType;
                break;
            case "signature":
                AddIfNotNull(obj, "format", selector.Format);
                break;
            case "sidecar":
                AddIfNotNull(obj, "extension", selector.Extension);
                AddIfNotNull(obj, "parser", selector.Parser);
                AddIfNotNull(obj, "jsonPointer", selector.JsonPointer);
                break;
        }

        if (selector.Extract is { } extract)
        {
            obj["extract"] = BuildExtract(extract);
        }

        return obj;
    }

    private static JObject BuildExtract(ExternalDataPairingV2ExtractSettings extract)
    {
        // pattern is written even when it is null; groups appear only when non-empty, so an empty
        // group list and a null one export the same way.
        var obj = new JObject { ["pattern"] = extract.Pattern };
        if (extract.Groups is { Count: > 0 } groups)
        {
            var groupArray = new JArray();
            foreach (var group in groups)
            {
                groupArray.Add(new JObject { ["name"] = group.Name, ["type"] = group.Type });
            }

            obj["groups"] = groupArray;
        }

        if (!string.IsNullOrWhiteSpace(extract.Value))
        {
            obj["value"] = extract.Value;
        }

        return obj;
    }

    private static JObject BuildTarget(ExternalDataPairingV2TargetSettings? target)
    {
        // A null target exports as an object with an empty kind, the same kind ReadTarget gives a
        // target object that has no kind.
        var obj = new JObject { ["kind"] = target?.Kind ?? string.Empty };
        if (!string.IsNullOrWhiteSpace(target?.TypeCode))
        {
            obj["typeCode"] = target.TypeCode;
        }

        return obj;
    }

    private static void AddIfNotNull(JObject target, string name, string? value)
    {
        // Only null is skipped; an empty string is still written, so "" and null stay distinct
        // across a round trip.
        if (value is not null)
        {
            target[name] = value;
        }
    }

    private static ExternalDataPairingSettings? ReadPairing(JObject pairingObject, List<string> errors)
    {
        // Reports unknown members without returning early, so they show up alongside any type
        // errors in the known members.
        foreach (var name in pairingObject.Properties().Select(property => property.Name)
                     .Where(name => !PairingKeys.Contains(name, StringComparer.Ordinal)))
        {
            errors.Add($"The \"Pairing\" block has an unrecognized member \"{name}\"; it accepts only version, targetAllowlist, normalization, resolution, and rules (exact camelCase).");
        }

        int? version = null;
        // Only an Integer token is accepted: 2.0 is a Float token and takes the error branch,
        // while an absent or null version leaves version null, which is stored as 0.
        if (PropertyValue(pairingObject, "version") is { Type: JTokenType.Integer } versionToken)
        {
            version = versionToken.Value<int>();
        }
        else if (PropertyValue(pairingObject, "version") is not null)
        {
            errors.Add("The \"Pairing\" member \"version\" must be the whole number 2.");
        }

        var allowlist = new List<ExternalDataPairingV2TargetSettings>();
        if (PropertyValue(pairingObject, "targetAllowlist") is JToken allowlistToken)
        {
            if (allowlistToken is not JArray targetArray)
            {
                errors.Add("The \"Pairing\" member \"targetAllowlist\" must be an array of target objects.");
            }
            else
            {
                // Positions in messages are 1-based; a non-object entry is skipped so later
                // entries are still checked.
                for (var index = 0; index < targetArray.Count; index++)
                {
                    if (targetArray[index] is not JObject targetObject)
                    {
                        errors.Add($"The target allowlist entry at position {index + 1} must be an object with a \"kind\".");
                        continue;
                    }

                    RejectUnknownMembers(targetObject, TargetKeys, "The target allowlist entry", errors);
                    // A missing or non-string kind becomes an empty string rather than null.
                    allowlist.Add(new ExternalDataPairingV2TargetSettings
                    {
                        Kind = ReadOptionalString(targetObject, "kind", "The target allowlist entry", errors) ?? string.Empty,
                        TypeCode = ReadOptionalString(targetObject, "typeCode", "The target allowlist entry", errors)
                    });
                }
            }
        }

        // Absent or null normalization and resolution blocks give null, which becomes a null
        // settings object below, not one with a default mode.
        var normalizationMode = ReadMode(pairingObject, "normalization", errors);
        var resolutionMode = ReadMode(pairingObject, "resolution", errors);

        var rules = new List<ExternalDataPairingRuleSettings>();
        // `rules` is REQUIRED: Export always writes it, and a pairing block that omits it should fail
        // closed rather than silently behave as "no rules". An empty array is still valid and parses to
        // zero rules.
        if (PropertyValue(pairingObject, "rules") is JToken rulesToken)
        {
            if (rulesToken is not JArray ruleArray)
            {
                errors.Add("The \"Pairing\" member \"rules\" must be an array of rule objects.");
            }
            else
            {
                // A non-object rule is reported by its 1-based position and skipped; rules that
                // are objects are still read after an earlier one failed.
                for (var index = 0; index < ruleArray.Count; index++)
                {
                    if (ruleArray[index] is not JObject ruleObject)
                    {
                        errors.Add($"The rule at position {index + 1} must be an object.");
                        continue;
                    }

                    rules.Add(ReadRule(ruleObject, index, errors));
                }
            }
        }
        else
        {
            errors.Add("The \"Pairing\" block is missing required member \"rules\".");
        }

        // This count includes errors the caller logged before the call, such as unknown root
        // members, so any earlier problem makes this method return null.
        if (errors.Count > 0)
        {
            return null;
        }

        // Reached only with an empty error list; an absent version is stored as 0.
        return new ExternalDataPairingSettings
        {
            Version = version ?? 0,
            TargetAllowlist = allowlist,
            Normalization = normalizationMode is null ? null : new ExternalDataPairingV2NormalizationSettings
            {
                Mode = normalizationMode
            },
            Resolution = resolutionMode is null ? null : new ExternalDataPairingV2ResolutionSettings
            {
                Mode = resolutionMode
            },
            Rules = rules
        };
    }

    private static string? ReadMode(JObject pairingObject, string name, List<string> errors)
    {
        // PropertyValue folds JSON null into absent, so "normalization": null is treated like a
        // missing member.
        if (PropertyValue(pairingObject, name) is not JToken token)
        {
            return null;
        }

        if (token is not JObject modeObject)
        {
            errors.Add("The \"Pairing\" member \"" + name + "\" must be an object with a \"mode\" member.");
            return null;
        }

        // Only mode is allowed; {"mode": 1} records a non-string error and returns null.
        RejectUnknownMembers(modeObject, ["mode"], "The \"Pairing\" member \"" + name + "\"", errors);
        return ReadOptionalString(modeObject, "mode", "The \"Pairing\" member \"" + name + "\"", errors);
    }

    private static ExternalDataPairingRuleSettings ReadRule(JObject ruleObject, int index, List<string> errors)
    {
        // ruleId is read before the label exists, so a non-string ruleId is reported as "The rule
        // has a non-string ..." with no position.
        var ruleId = ReadOptionalString(ruleObject, "ruleId", "The rule", errors);
        // For example, a third rule whose ruleId is missing or whitespace is labelled The rule at
        // position 3, while ruleId r1 gives Rule "r1".
        var ruleLabel = string.IsNullOrWhiteSpace(ruleId) ? $"The rule at position {index + 1}" : $"Rule \"{ruleId}\"";
        RejectUnknownMembers(ruleObject, RuleKeys, ruleLabel, errors);

        int? priority = null;
        if (PropertyValue(ruleObject, "priority") is { } priorityToken)
        {
            // Only the token type and the int range are checked here; a Float such as 1.5 is
            // rejected, while this reader accepts 0 or a negative integer.
            if (priorityToken.Type != JTokenType.Integer)
            {
                errors.Add($"{ruleLabel} has a non-integer \"priority\"; priorities must be positive whole numbers (lower runs first).");
            }
            else
            {
                // The value is read as long first so an out-of-range value is caught, for example
                // 3000000000 is reported instead of wrapping when cast to int.
                var value = priorityToken.Value<long>();
                if (value is < int.MinValue or > int.MaxValue)
                {
                    errors.Add($"{ruleLabel} has a \"priority\" outside the supported range.");
                }
                else
                {
                    priority = (int)value;
                }
            }
        }

        // Selector, conditions and target are each read even after earlier failures, and each
        // records its own errors under ruleLabel.
        var selector = ReadSelector(PropertyValue(ruleObject, "selector"), ruleLabel, errors);
        var conditions = ReadConditions(PropertyValue(ruleObject, "when"), ruleLabel, errors);
        var target = ReadTarget(PropertyValue(ruleObject, "target"), ruleLabel, errors);

        // kind is read here as an optional string and is not checked against a list of rule kinds
        // in this reader.
        return new ExternalDataPairingRuleSettings
        {
            RuleId = ruleId,
            Kind = ReadOptionalString(ruleObject, "kind", ruleLabel, errors),
            Priority = priority,
            Selector = selector,
            When = conditions,
            Target = target
        };
    }

    private static IReadOnlyList<ExternalDataPairingV2ConditionSettings>? ReadConditions(JToken? token, string ruleLabel, List<string> errors)
    {
        var conditions = new List<ExternalDataPairingV2ConditionSettings>();
        // An absent or null when gives an empty list, never null, matching how AppendWhen leaves
        // empty lists out on export.
        if (token is null)
        {
            return conditions;
        }

        if (token is not JArray conditionArray)
        {
            errors.Add($"{ruleLabel} has a \"when\" that is not an array of conditions.");
            return conditions;
        }

        for (var index = 0; index < conditionArray.Count; index++)
        {
            // For example, the second condition of rule r1 is labelled Rule "r1" (when condition
            // 2).
            var conditionLabel = $"{ruleLabel} (when condition {index + 1})";
            if (conditionArray[index] is not JObject conditionObject)
            {
                errors.Add($"{conditionLabel} must be an object with a selector and the exact value to compare.");
                continue;
            }

            RejectUnknownMembers(conditionObject, ConditionKeys, conditionLabel, errors);
            // A condition without a selector keeps Selector null; equals and operator are both
            // optional strings here.
            conditions.Add(new ExternalDataPairingV2ConditionSettings
            {
                Selector = ReadSelector(PropertyValue(conditionObject, "selector"), conditionLabel, errors),
                EqualsValue = ReadOptionalString(conditionObject, "equals", conditionLabel, errors),
                Operator = ReadOptionalString(conditionObject, "operator", conditionLabel, errors)
            });
        }

        return conditions;
    }

    private static ExternalDataPairingV2TargetSettings? ReadTarget(JToken? token, string ruleLabel, List<string> errors)
    {
        // A missing or null target gives null rather than an empty target; a target object
        // defaults its kind to an empty string.
        if (token is null)
        {
            return null;
        }

        if (token is not JObject targetObject)
        {
            errors.Add($"{ruleLabel} has a \"target\" that is not an object.");
            return null;
        }

        RejectUnknownMembers(targetObject, TargetKeys, ruleLabel, errors);
        return new ExternalDataPairingV2TargetSettings
        {
            Kind = ReadOptionalString(targetObject, "kind", ruleLabel, errors) ?? string.Empty,
            TypeCode = ReadOptionalString(targetObject, "typeCode", ruleLabel, errors)
        };
    }

    private static ExternalDataPairingV2SelectorSettings? ReadSelector(JToken? token, string ownerLabel, List<string> errors)
    {
        if (token is null)
        {
            return null;
        }

        if (token is not JObject selectorObject)
        {
            errors.Add($"{ownerLabel} has a \"selector\" that is not an object.");
            return null;
        }

        var kindToken = PropertyValue(selectorObject, "kind");
        // A missing, null or non-string kind rejects the whole selector and returns null, so no
        // member checks run for it.
        if (kindToken is null || kindToken.Type != JTokenType.String)
        {
            errors.Add($"{ownerLabel} has a selector without a string \"kind\".");
            return null;
        }

        var kind = kindToken.Value<string>() ?? string.Empty;
        // Each case first reports members foreign to its kind, then reads only the members that
        // kind owns, so a foreign member never reaches the settings object.
        switch (kind)
        {
            case "dicomTag":
                RejectForeignSelectorMembers(selectorObject, kind, ["keyword", "extract"], ownerLabel, errors);
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Keyword = ReadOptionalString(selectorObject, "keyword", ownerLabel, errors),
                    Extract = ReadExtract(selectorObject)
                };

            case "vixWinField" or "filesystemField" or "identifierCandidate":
                RejectForeignSelectorMembers(selectorObject, kind, ["field", "extract"], ownerLabel, errors);
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Field = ReadOptionalString(selectorObject, "field", ownerLabel, errors),
                    Extract = ReadExtract(selectorObject)
                };

            case "tiffTag":
                RejectForeignSelectorMembers(selectorObject, kind, ["tag", "ifdIndex", "type", "extract"], ownerLabel, errors);
                // Each tiffTag number must be a JSON integer within int range; ReadOptionalInt
                // enforces both.
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Tag = ReadOptionalInt(selectorObject, "tag", ownerLabel, errors),
                    IfdIndex = ReadOptionalInt(selectorObject, "ifdIndex", ownerLabel, errors),
                    Type = ReadOptionalInt(selectorObject, "type", ownerLabel, errors),
                    Extract = ReadExtract(selectorObject)
                };

            case "signature":
                RejectForeignSelectorMembers(selectorObject, kind, ["format", "extract"], ownerLabel, errors);
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Format = ReadOptionalString(selectorObject, "format", ownerLabel, errors),
                    Extract = ReadExtract(selectorObject)
                };

            case "filename" or "folder" or "path":
                // The capture block Export writes (BuildExtract) is read back; the validator checks it.
                RejectForeignSelectorMembers(selectorObject, kind, ["extract"], ownerLabel, errors);
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Extract = ReadExtract(selectorObject)
                };

            case "sidecar":
                RejectForeignSelectorMembers(selectorObject, kind, ["extension", "parser", "jsonPointer", "extract"], ownerLabel, errors);
                return new ExternalDataPairingV2SelectorSettings
                {
                    Kind = kind,
                    Extension = ReadOptionalString(selectorObject, "extension", ownerLabel, errors),
                    Parser = ReadOptionalString(selectorObject, "parser", ownerLabel, errors),
                    JsonPointer = ReadOptionalString(selectorObject, "jsonPointer", ownerLabel, errors),
                    Extract = ReadExtract(selectorObject)
                };

            default:
                // An unsupported kind is reported but still returned with that kind, so the rule
                // is still built and its other errors are still collected.
                errors.Add($"{ownerLabel} uses selector kind \"{kind}\", which is not supported. Supported kinds: {string.Join(", ", PairingPolicyCatalog.SelectorKinds)}.");
                return new ExternalDataPairingV2SelectorSettings { Kind = kind };
        }
    }

    private static void RejectForeignSelectorMembers(
        JObject selectorObject,
        string kind,
        IReadOnlyList<string> allowedMembers,
        string ownerLabel,
        List<string> errors)
    {
        // kind is skipped because every case has already read it, and extract is in every case's
        // allowed list.
        foreach (var name in selectorObject.Properties().Select(property => property.Name)
                     .Where(name => name != "kind" && !allowedMembers.Contains(name, StringComparer.Ordinal)))
        {
            // A member that belongs to a different selector kind (e.g. keyword on tiffTag) is reported as
            // such rather than as unknown.
            errors.Add(AllSelectorMembers.Contains(name, StringComparer.Ordinal)
                ? $"{ownerLabel} has a selector member \"{name}\", which does not belong to selector kind \"{kind}\"."
                : $"{ownerLabel} has a selector member \"{name}\", which is not a recognized selector member.");
        }
    }

    private static void RejectUnknownMembers(JObject target, IReadOnlyList<string> allowed, string ownerLabel, List<string> errors)
    {
        foreach (var name in target.Properties().Select(property => property.Name)
                     .Where(name => !allowed.Contains(name, StringComparer.Ordinal)))
        {
            // The message lists the allowed names; for a target it reads "... accepts only kind,
            // typeCode (exact casing)."
            errors.Add($"{ownerLabel} has an unrecognized member \"{name}\"; it accepts only {string.Join(", ", allowed)} (exact casing).");
        }
    }

    private static JToken? PropertyValue(JObject source, string name)
    {
        // JObject.Property matches the name exactly, so a member with different casing is not
        // found here and the unknown-member checks report it instead.
        var property = source.Property(name);
        // JSON null counts as absent, so every reader treats "x": null like a missing x.
        return property is null || property.Value.Type == JTokenType.Null ? null : property.Value;
    }

    /// <summary>The capture block Export writes (BuildExtract), which every selector kind may carry.</summary>
    private static ExternalDataPairingV2ExtractSettings? ReadExtract(JObject selectorObject)
        => (PropertyValue(selectorObject, "extract") as JObject)?.ToObject<ExternalDataPairingV2ExtractSettings>();

    private static string? ReadOptionalString(JObject source, string name, string ownerLabel, List<string> errors)
    {
        var property = source.Property(name);
        if (property is null || property.Value.Type == JTokenType.Null)
        {
            return null;
        }

        // Numbers and booleans are not converted to strings; a value of 5 for a string member is
        // an error.
        if (property.Value.Type != JTokenType.String)
        {
            errors.Add(ownerLabel + " has a non-string \"" + name + "\".");
            return null;
        }

        return property.Value.Value<string>();
    }

    private static int? ReadOptionalInt(JObject source, string name, string ownerLabel, List<string> errors)
    {
        var property = source.Property(name);
        if (property is null || property.Value.Type == JTokenType.Null)
        {
            return null;
        }

        if (property.Value.Type != JTokenType.Integer)
        {
            errors.Add(ownerLabel + " has a non-integer \"" + name + "\".");
            return null;
        }

        // Read as long so an integer beyond int range is reported instead of being cast; a tag of
        // 4294967296 takes the next branch.
        var value = property.Value.Value<long>();
        if (value is < int.MinValue or > int.MaxValue)
        {
            errors.Add(ownerLabel + " has a \"" + name + "\" outside the supported range.");
            return null;
        }

        return (int)value;
    }

    private static DateTimeOffset? ReadOptionalDate(JObject source, string name, List<string> errors)
    {
        var property = source.Property(name);
        if (property is null || property.Value.Type == JTokenType.Null)
        {
            return null;
        }

        // Only strings are accepted; because Import sets DateParseHandling.None, a date in the
        // document arrives here as a String token.
        if (property.Value.Type != JTokenType.String)
        {
            errors.Add("The top-level member \"" + name + "\" must be an ISO-8601 date string.");
            return null;
        }

        var rawValue = property.Value.Value<string>();
        // Export's "o" output parses back here; TryParse with the invariant culture also accepts
        // other date formats that culture recognizes.
        if (DateTimeOffset.TryParse(rawValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsed))
        {
            return parsed;
        }

        errors.Add($"The top-level member \"{name}\" is not a valid ISO-8601 date: \"{rawValue}\".");
        return null;
    }

    private static long? ReadOptionalInt64(JObject source, string name, List<string> errors)
    {
        var property = source.Property(name);
        if (property is null || property.Value.Type == JTokenType.Null)
        {
            return null;
        }

        if (property.Value.Type != JTokenType.Integer)
        {
            errors.Add("The top-level member \"" + name + "\" must be a whole number.");
            return null;
        }

        // Only the token type is checked; the sign and size of MaxFileSizeBytes are not limited
        // here.
        return property.Value.Value<long>();
    }

    /// <summary>
    /// The root selection members, in the same order BuildDocument writes them; names are compared
    /// ordinally, so casing must match exactly.
    /// </summary>
    private static readonly string[] SelectionKeys =
    [
        "FileMask", "FileExclude", "FolderRegexMask", "FolderRegexExclude", "FileRegexMask",
        "FileRegexExclude", "DateCreatedMin", "DateCreatedMax", "MaxFileSizeBytes"
    ];

    /// <summary>
    /// Allowed member names for each level of the Pairing block, compared ordinally by the checks
    /// that use them.
    /// </summary>
    private static readonly string[] PairingKeys = ["version", "targetAllowlist", "normalization", "resolution", "rules"];
    private static readonly string[] RuleKeys = ["ruleId", "kind", "priority", "selector", "when", "target"];
    private static readonly string[] ConditionKeys = ["selector", "equals", "operator"];
    private static readonly string[] TargetKeys = ["kind", "typeCode"];
    /// <summary>
    /// Every member name any selector kind may own, used only to tell a member of another kind from
    /// an unknown one; extract is not here because every kind allows it.
    /// </summary>
    private static readonly string[] AllSelectorMembers =
    [
        "kind", "keyword", "field", "tag", "ifdIndex", "type", "format", "extension", "parser", "jsonPointer"
    ];
}
