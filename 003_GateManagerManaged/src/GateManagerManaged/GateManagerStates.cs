/*
 * Tracks whether EAP and production features are suppressed, separately at admin and user level,
 * as two flag sets. The base class keeps both sets only in memory, and its admin setters are
 * protected. GateManagerStatesFromStorage reads the admin flags from LocalMachine and the user
 * flags from CurrentUser in the 64-bit registry view. It writes the whole user flag set back each
 * time a user property is assigned.
 */
using System;

using Microsoft.Win32;

using SyraRex;

namespace GateManagerManaged
{
    // These classes help to track GM states such as suppressed categories
    class GateManagerStates
    {
        /// <summary>
        /// Shared instance with both flag sets at their unset default, so every property reads
        /// false.
        /// </summary>
        public static GateManagerStates Default { get; } = new GateManagerStates();
        protected SuppressedCategories _adminSuppressedCategories;
        protected SuppressedCategories _userSuppressedCategories;

        public GateManagerStates() { }

        public GateManagerStates(SuppressedCategories userSuppressedCategories, SuppressedCategories adminSuppressedCategories)
        {
            _userSuppressedCategories = userSuppressedCategories;
            _adminSuppressedCategories = adminSuppressedCategories;
        }

        public virtual bool EAPFeaturesAdminSuppressed
        {
            // HasFlag returns true only when all bits of EAPFeatures are set in the admin flags.
            get => _adminSuppressedCategories.HasFlag(SuppressedCategories.EAPFeatures);
            protected set => AddOrCleanFlag(ref _adminSuppressedCategories, SuppressedCategories.EAPFeatures, value);
        }

        public virtual bool EAPFeaturesUserSuppressed
        {
            get => _userSuppressedCategories.HasFlag(SuppressedCategories.EAPFeatures);
            set => AddOrCleanFlag(ref _userSuppressedCategories, SuppressedCategories.EAPFeatures, value);
        }

        public virtual bool ProductionFeaturesAdminSuppressed
        {
            get => _adminSuppressedCategories.HasFlag(SuppressedCategories.ProductionFeatures);
            protected set => AddOrCleanFlag(ref _adminSuppressedCategories, SuppressedCategories.ProductionFeatures, value);
        }
        public virtual bool ProductionFeaturesUserSuppressed
        {
            get => _userSuppressedCategories.HasFlag(SuppressedCategories.ProductionFeatures);
            set => AddOrCleanFlag(ref _userSuppressedCategories, SuppressedCategories.ProductionFeatures, value);
        }

        /// <summary>
        /// Sets or clears only the given bits. Example: a target holding EAPFeatures with value
        /// ProductionFeatures and true ends with both flags; with false it keeps just EAPFeatures.
        /// </summary>
        private void AddOrCleanFlag(ref SuppressedCategories target, SuppressedCategories value, bool addOrClear)
        {
            if (addOrClear) 
                target |= value;
            else
                target &= ~value;
        }
    }

    // Currently, this class saves value on setter.
    class GateManagerStatesFromStorage : GateManagerStates
    {
        const string RegKeyPath = @"SOFTWARE\NordaVo\GateManager";
        const string SuppressedValueName = "Suppressed";

        public GateManagerStatesFromStorage()
        {
            _adminSuppressedCategories = LoadSuppressedCategories(RegistryHive.LocalMachine);
            _userSuppressedCategories = LoadSuppressedCategories(RegistryHive.CurrentUser);
        }

        /// <summary>
        /// Only the setter is overridden, so reads use the base getter. The in-memory flag changes
        /// before the save, so it stays changed even if the write fails.
        /// </summary>
        public override bool EAPFeaturesUserSuppressed
        {
            set
            {
                base.EAPFeaturesUserSuppressed = value;
                SaveSuppressedCategories(RegistryHive.CurrentUser, _userSuppressedCategories);                
            }
        }

        public override bool ProductionFeaturesUserSuppressed
        {
            set
            {
                base.ProductionFeaturesUserSuppressed = value;
                SaveSuppressedCategories(RegistryHive.CurrentUser, _userSuppressedCategories);
            }
        }

        private SuppressedCategories LoadSuppressedCategories(RegistryHive registryHive)
        {
            try
            {
                using var key = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
                using var subKey = key.OpenSubKey(RegKeyPath);
                // A missing subkey gives null and a missing value gives the default 0. A value
                // stored as a non-integer type fails the int check and falls back to None.
                var value = subKey?.GetValue(SuppressedValueName, 0);
                if (value is int intValue)
                    return (SuppressedCategories)intValue;
            }
            catch (Exception x)
            {
                Logging.FSLogWarning(LogGateManager.General, x.Message, x.ToString());
            }
            return SuppressedCategories.None;
        }

        private void SaveSuppressedCategories(RegistryHive registryHive, SuppressedCategories suppressedCategories)
        {
            try
            {
                // Writes to CurrentUser whatever hive is passed. CreateSubKey opens the key or
                // creates it, so the first save works on a clean profile, and errors are only
                // logged.
                using var key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                using var subKey = key.CreateSubKey(RegKeyPath);
                subKey?.SetValue(SuppressedValueName, (int)suppressedCategories);
            }
            catch (Exception x)
            {
                Logging.FSLogWarning(LogGateManager.General, x.Message, x.ToString());
            }
        }
    }    
}
