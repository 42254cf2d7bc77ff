/*
 * Factory signature that builds a feature flag service from a product name and version.
 */
using System;

#nullable enable

namespace FeatureFlagService
{
    internal delegate IFeatureFlagService CreatingFeatureFlagServiceInstanceDelegate(string product, Version version);
}
