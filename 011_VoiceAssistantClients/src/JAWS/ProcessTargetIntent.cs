/*
 * Turns a "JAWS.ProcessTarget" command into an action and a feature target for ProcessTargetAsync.
 * The action comes from the ProcessTargetAction and EnableDisable slots together, and the target
 * comes from the FeatureTarget slot through a term table. A missing action always rejects the
 * command. A missing target rejects it only for start, stop and pause; other actions go ahead with
 * target None.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class ProcessTargetIntent : IntentHandlerBase
    {
        [Obfuscation(Exclude = false, Feature = "-rename")]
        enum ProcessTargetEntities { ProcessTargetAction, EnableDisable, Feature, FeatureTarget }

        public ProcessTargetIntent() : base("JAWS.ProcessTarget")
        {
        }

        public override IReadOnlyList<string> Entities => EnumToStrings(typeof(ProcessTargetEntities));

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            var valuesTable = EntityHelper.GetEntitiesValues<ProcessTargetEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            string processTargetAction = EntityHelper.GetFirstEntity<ProcessTargetEntities>(valuesTable, ProcessTargetEntities.ProcessTargetAction);
            string enableDisable = EntityHelper.GetFirstEntity<ProcessTargetEntities>(valuesTable, ProcessTargetEntities.EnableDisable);
            string feature = EntityHelper.GetFirstEntity<ProcessTargetEntities>(valuesTable, ProcessTargetEntities.Feature);
            string featureTarget = EntityHelper.GetFirstEntity<ProcessTargetEntities>(valuesTable, ProcessTargetEntities.FeatureTarget);

            // Terms this handler can map to a target, matched case-sensitively;
            // JAWSFeatureTarget_None is given below as the fallback for this lookup.
            var featureTargetTable = new Dictionary<string, JAWSFeatureTarget> {
                { "camera", JAWSFeatureTarget.JAWSFeatureTarget_Camera },
                { "file", JAWSFeatureTarget.JAWSFeatureTarget_File },
                { "pdf", JAWSFeatureTarget.JAWSFeatureTarget_PDF },
                { "scanner", JAWSFeatureTarget.JAWSFeatureTarget_Scanner },
                { "screen", JAWSFeatureTarget.JAWSFeatureTarget_Screen },
                { "window", JAWSFeatureTarget.JAWSFeatureTarget_Window },
                { "control", JAWSFeatureTarget.JAWSFeatureTarget_Control },
                { "clipboard", JAWSFeatureTarget.JAWSFeatureTarget_Clipboard }
            };
           
            // Both slots feed one action, so an enable or disable word is weighed together with
            // the action word; None from the helper means no usable action, and the command is
            // rejected.
            var action = EntityHelper.GetProcessTargetAction(processTargetAction, enableDisable);

            if (action == JAWSProcessTargetAction.JAWSProcessTargetAction_None)
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string text = string.Format("Cannot find: {0}", ProcessTargetEntities.ProcessTargetAction);
                    intentHandlerCallbacks?.DiagnosticOutput(text);
                }
                return false;
            }

            var target = EntityHelper.GetEnumValue(featureTarget, ref featureTargetTable, JAWSFeatureTarget.JAWSFeatureTarget_None);

            // A None target stops only the three actions that need a feature target. For example,
            // an action other than start, stop or pause with no FeatureTarget still reaches
            // ProcessTargetAsync with target None.
            if( target == JAWSFeatureTarget.JAWSFeatureTarget_None )
            {
                if (action == JAWSProcessTargetAction.JAWSProcessTargetAction_StartFeature ||
                    action == JAWSProcessTargetAction.JAWSProcessTargetAction_StopFeature ||
                    action == JAWSProcessTargetAction.JAWSProcessTargetAction_PauseFeature)
                {
                    if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                    {
                        string text = string.Format("Cannot find {0} to start processing", ProcessTargetEntities.FeatureTarget);
                        intentHandlerCallbacks?.DiagnosticOutput(text);
                    }
                    return false;
                }
            }

            return await ProcessTargetAsync(voiceCommandInfo, targetClientOnly, action, target ).ConfigureAwait(false);
        }
    }
}
