// Stand-in for the LaunchDarkly SDK value and context types (LaunchDarkly.Sdk namespace of the LaunchDarkly
// client SDK, not served): only the members that 004_FeatureFlagService calls.
using System.Collections.Generic;
using System.Text.Json;

namespace LaunchDarkly.Sdk
{
    /// <summary>A JSON flag value.</summary>
    public readonly struct LdValue
    {
        private readonly JsonElement _element;
        private readonly bool _hasValue;

        internal LdValue(JsonElement element)
        {
            _element = element.Clone();
            _hasValue = element.ValueKind != JsonValueKind.Null && element.ValueKind != JsonValueKind.Undefined;
        }

        public bool IsNull => !_hasValue;

        /// <summary>The value as a boolean: false for anything but JSON true.</summary>
        public bool AsBool => _hasValue && _element.ValueKind == JsonValueKind.True;

        internal bool IsBool => _hasValue && (_element.ValueKind == JsonValueKind.True || _element.ValueKind == JsonValueKind.False);

        internal string ToJsonString() => _hasValue ? _element.GetRawText() : "null";

        public override string ToString() => ToJsonString();
    }

    /// <summary>The evaluation context (user key plus attributes).</summary>
    public sealed class Context
    {
        internal Context(string key, Dictionary<string, string> attributes)
        {
            Key = key;
            Attributes = attributes;
        }

        public string Key { get; }
        internal Dictionary<string, string> Attributes { get; }

        public static ContextBuilder Builder(string key) => new ContextBuilder(key);
    }

    public sealed class ContextBuilder
    {
        private readonly string _key;
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        internal ContextBuilder(string key) { _key = key; }

        public ContextBuilder Set(string attributeName, string value)
        {
            _attributes[attributeName] = value;
            return this;
        }

        public Context Build() => new Context(_key, new Dictionary<string, string>(_attributes));
    }

    public enum EvaluationReasonKind
    {
        Fallthrough,
        Error,
    }

    public enum EvaluationErrorKind
    {
        ClientNotReady,
        FlagNotFound,
        WrongType,
    }

    public readonly struct EvaluationReason
    {
        internal EvaluationReason(EvaluationReasonKind kind, EvaluationErrorKind? errorKind)
        {
            Kind = kind;
            ErrorKind = errorKind;
        }

        public EvaluationReasonKind Kind { get; }
        public EvaluationErrorKind? ErrorKind { get; }
    }

    /// <summary>A flag value with how it was reached; IsDefaultValue when the caller's default was returned.</summary>
    public readonly struct EvaluationDetail<T>
    {
        internal EvaluationDetail(T value, int? variationIndex, EvaluationReason reason)
        {
            Value = value;
            VariationIndex = variationIndex;
            Reason = reason;
        }

        public T Value { get; }
        internal int? VariationIndex { get; }
        public EvaluationReason Reason { get; }
        public bool IsDefaultValue => VariationIndex == null;
    }
}
