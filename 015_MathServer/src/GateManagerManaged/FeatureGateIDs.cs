using System;
using System.Collections.Generic;

namespace GateManagerManaged
{
    /// <summary>
    /// List of all strings used to uniquely identify each feature gate and its localized elements.
    /// Boolean feature gates DO NOT participate in key naming scheme in the settings.
    /// </summary>
    internal static class FeatureGateIDs
    {
        // ==============================
        // FEATURE GATE IDs
        // ==============================

        public const string J_PictureSmartAI_ID = "JAWS.PictureSmartAI";
        public const string J_PictureSmartChat_ID = "JAWS.PictureSmartChat";
        public const string J_PictureSmartGeminiChat_ID = "JAWS.PictureSmartGeminiChat";

        public const string Z_UiaEdgeWebView2_ID = "ZoomText.UiaEdgeWebView2";
        public const string Z_JLSDirect_ID = "ZoomText.JLSDirect";
        public const string Z_MagEng26_1_ID = "ZoomText.MagEngine26"; // Conflict with CPP/JS owner
        public const string Z_MagEng26_ID = "ZoomText.MagEng26";
        public const string Z_PhotoTracking_ID = "ZoomText.PhotoTracking";

        // ==========================================
        // LOCALIZATION IDs
        // ==========================================
        // Keys used to look up text in the localization file.
        // NOTE: The actual Key used for the ID of the Gate is: "GateID_GatedFeatureID"

        public const string LocalizedTitle_ID = "FeatureGateDialog_Title";
        public const string LocalizedRestartPromptTitle_Id = "FeatureGateDialog_RestartPromptTitle";

        public const string LocalizedDescription_ID = "FeatureGateDialog_Description";
        public const string LocalizedDescriptionNoFeedback_ID = "FeatureGateDialog_DescriptionNoFeedback";
        public const string LocalizedEmptyWarning_ID = "FeatureGateDialog_EmptyWarning";

        public const string LocalizedSendFeedbackButton_ID = "SendFeedbackButton";
        public const string LocalizedDisableAllButton_ID = "DisableAllButton";
        public const string LocalizedOkButton_ID = "OkButton";
        public const string LocalizedCancelButton_ID = "CancelButton";

        public const string LocalizedRestartRequired_ID = "RestartRequiredDialog_Message";
        public const string LocalizedRestartNow_ID = "RestartRequiredDialog_RestartNow";
        public const string LocalizedRestartLater_ID = "RestartRequiredDialog_RestartLater";
    }
}
