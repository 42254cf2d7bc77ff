/*
 * Combines a gate's defaults with admin suppression, the service state, a force-visible flag and a
 * user override to decide whether a feature is on and whether it is shown. Every enabled check
 * ends in the three-argument DetermineIsEnabledRealTime, which also filters user overrides.
 * IsFeatureStateQueried freezes a snapshot that IsEnabled returns when real-time state is off, and
 * IsRestartRequired compares that snapshot with the live result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Text.Json;
using SyraRex;

namespace GateManagerManaged
{
    internal class ComplexFeatureGate : FeatureGate
    {
        private bool? _serviceEnabled;
        private bool? _userEnabled;
        private bool? _cachedEnabled;

        public ComplexFeatureGate(FeatureGate defaults, bool? userEnabled, bool? serviceEnabled, bool? forceVisible) :
            this(defaults, false, false, userEnabled, serviceEnabled, forceVisible)
        {
        }

        public ComplexFeatureGate(FeatureGate defaults, bool eapFeatureSuppressed, bool productionFeatureSuppressed, bool? userEnabled, bool? serviceEnabled, bool? forceVisible) :
            base(defaults)
        {
            EAPFeatureSuppressed = eapFeatureSuppressed;
            ProductionFeatureSuppressed = productionFeatureSuppressed;
            // ForceVisible and ServiceEnabled must be set before UserEnabled, because the
            // UserEnabled setter tests the override against them.
            ForceVisible = forceVisible;
            ServiceEnabled = serviceEnabled;
            UserEnabled = userEnabled;

            IsHidden = DefaultHidden;
        }

        public bool EAPFeatureSuppressed { get; set; }

        public bool ProductionFeatureSuppressed { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// A forced-visible EAP feature is shown even when hidden. Any other EAP feature needs
        /// explicit service enablement and IsHidden false. Non-EAP features depend on IsHidden
        /// alone.
        /// </summary>
        public bool ShouldBeDisplayed
        {
            get
            {
                if (IsEAPFeature)
                {
                    if (ForceVisible.HasValue)
                    {
                        if (ForceVisible.Value)
                        {
                            return true;
                        }
                    }

                    if (!ServiceEnabled.HasValue || !ServiceEnabled.Value)
                    {
                        return false;
                    }
                }

                return !IsHidden;
            }
        }

        public bool? ForceVisible { get; set; }

        public bool IsEnabled
        {
            get
            {
                // With real-time state off, a snapshot wins over the live value, so later changes
                // show up through IsRestartRequired instead.
                if (UseRealTimeState == false && _cachedEnabled.HasValue)
                {
                    return _cachedEnabled.Value;
                }
                else
                {
                    return IsEnabledRealTime;
                }
            }
        }

        public bool IsEnabledRealTime
        {
            get
            {
                return DetermineIsEnabledRealTime();
            }
        }

        public bool? UserEnabled
        {
            get
            {
                return _userEnabled;
            }
            set
            {
                // Keeps the value only if it changes the result compared with no override,
                // ignoring suppression. Example: for an EAP gate with the service enabled and
                // DefaultEnabled true, false is kept and true becomes null. With the service off,
                // every value becomes null.
                _userEnabled = IsUserOverriding(value) ? value : null;
            }
        }

        public bool? ServiceEnabled
        {
            get
            {
                return _serviceEnabled;
            }
            set
            {
                _serviceEnabled = value;
                // Re-filters the stored override against the new service state. An override that
                // no longer matters drops to null and stays null.
                UserEnabled = _userEnabled;
            }
        }

        public bool IsFeatureStateQueried
        {
            get
            {
                return _cachedEnabled.HasValue;
            }
            set
            {
                // True snapshots IsEnabled, which returns the existing snapshot when real-time
                // state is off, so the first snapshot is kept. False clears it.
                _cachedEnabled = (value == true) ? IsEnabled : null;
            }
        }

        public bool IsRestartRequired
        {
            get
            {
                // Only a snapshot in use can be stale. For example, snapshot true and live false
                // after the user disabled the feature yields true.
                if (UseRealTimeState)
                {
                    return false;
                }
                else if (IsFeatureStateQueried == false)
                {
                    return false;
                }
                else
                {
                    return (IsEnabled != IsEnabledRealTime);
                }
            }
        }

        public bool CanUserOverride
        {
            get
            {
                // For an EAP gate without service enablement, both trials give false, so this
                // returns false.
                foreach (var testUserEnabled in new[] { true, false })
                {
                    if (IsUserOverriding(testUserEnabled))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public ComplexFeatureGate Clone()
        {
            // The constructor resets IsHidden to the default and leaves the snapshot empty, so
            // both are copied back here.
            var copy = new ComplexFeatureGate(this, EAPFeatureSuppressed, ProductionFeatureSuppressed, UserEnabled, ServiceEnabled, ForceVisible)
            {
                IsHidden = IsHidden,
                _cachedEnabled = _cachedEnabled,
            };

            return copy;
        }

        private bool IsUserOverriding(bool? userEnabled)
        {
            if (DetermineIsEnabledRealTime(false, false, userEnabled) != DetermineIsEnabledRealTime(false, false, null))
            {
                return true;
            }

            return false;
        }

        private bool DetermineIsEnabledRealTime()
        {
            return DetermineIsEnabledRealTime(UserEnabled);
        }

        private bool DetermineIsEnabledRealTime(bool? userEnabled)
        {
            return DetermineIsEnabledRealTime(EAPFeatureSuppressed, ProductionFeatureSuppressed, userEnabled);
        }

        /// <summary>
        /// Precedence runs in this order: suppression, the EAP service requirement unless forced
        /// visible, the user override, the service value for non-EAP gates, then DefaultEnabled.
        /// Example: a non-EAP gate with no override and ServiceEnabled false returns false even
        /// when DefaultEnabled is true.
        /// </summary>
        private bool DetermineIsEnabledRealTime(bool eapFeatureSuppressed, bool productionFeatureSuppressed, bool? userEnabled)
        {
            if (IsEAPFeature)
            {
                if (eapFeatureSuppressed)
                {
                    return false;
                }

                // A forced-visible EAP feature does not depend on the service state
                if (!ForceVisible.HasValue || !ForceVisible.Value)
                {
                    if (!ServiceEnabled.HasValue)
                    {
                        return false;
                    }
                    else if (!ServiceEnabled.Value)
                    {
                        return false;
                    }
                }
            }
            else if (productionFeatureSuppressed)
            {
                return false;
            }

            if (userEnabled.HasValue)
            {
                return userEnabled.Value;
            }

            if (!IsEAPFeature)
            {
                if (ServiceEnabled.HasValue)
                {
                    return ServiceEnabled.Value;
                }
            }

            return DefaultEnabled;
        }
    }
}
