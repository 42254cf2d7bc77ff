// Stands in for UIAConditions of the product's closed UIA helper library: a UI Automation condition built from a
// UIAConstants property id and a value (int, bool, string or enum), combined with |, & and ~ through IUIAutomation.
using System;
using Interop.UIAutomation;
using UIAConstants;

namespace UIAConditions
{
    internal class UIACondition
    {
        private static readonly Lazy<CUIAutomation> s_automation = new Lazy<CUIAutomation>(() => new CUIAutomation());

        public IUIAutomationCondition Value { get; }

        public UIACondition(UIAPropertyID property, object value)
        {
            // UIA compares property values as VARIANTs: enum values go as their VT_I4 number.
            object variant = value is Enum ? Convert.ToInt32(value) : value;
            Value = s_automation.Value.CreatePropertyCondition((int)property, variant);
        }

        private UIACondition(IUIAutomationCondition condition)
        {
            Value = condition;
        }

        public static UIACondition operator |(UIACondition left, UIACondition right) =>
            left == null ? right : right == null ? left : new UIACondition(s_automation.Value.CreateOrCondition(left.Value, right.Value));

        public static UIACondition operator &(UIACondition left, UIACondition right) =>
            left == null ? right : right == null ? left : new UIACondition(s_automation.Value.CreateAndCondition(left.Value, right.Value));

        public static UIACondition operator ~(UIACondition condition) =>
            new UIACondition(s_automation.Value.CreateNotCondition(condition.Value));
    }
}
