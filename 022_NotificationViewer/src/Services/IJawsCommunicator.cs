/*
 * Declares calls for switching rules on or off and previewing a rule's speech or Braille.
 */
namespace NotificationViewer.Services
{
    public interface IJawsCommunicator
    {
        void SetEnableRules(bool enabled);
        void PreviewSpeechOfRule(RulePreviewData rulePreviewData);
        void PreviewBrailleOfRule(RulePreviewData rulePreviewData);
    }
}
