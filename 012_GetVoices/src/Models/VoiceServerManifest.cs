/*
 * Top-level shape of the JSON manifest that VoiceServer deserializes; only Voices is read.
 */
using System;
using System.Collections.Generic;

namespace GetVoices.Models
{
    internal class VoiceServerManifest
    {
        public double Version { get; set; }
        public string Synthesizer { get; set; }
        public DateTime LastUpdate { get; set; }
        public IList<Voice> Voices { get; set; }
    }
}
