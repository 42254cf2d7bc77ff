/*
 * Turns a "JAWS.Navigation" voice command into one element kind and one direction, then calls
 * NavigateAsync with them. The element comes from whichever of three entity slots holds a term
 * found in its own table, and the direction term is looked up on its own. IsDirectionSupported
 * checks the pair first with the direction as spoken. A missing direction then becomes Next for
 * every element except the place marker. Any pair it rejects ends the handler with false and, when
 * enabled, a diagnostic line.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class NavigationIntent : IntentHandlerBase
    {
        [Obfuscation(Exclude = false, Feature = "-rename")]
        enum NavigationEntities { moveDirection, WordObject, OutlookObject, HTMLObject, glanceHighlightType }
        
        public NavigationIntent() : base("JAWS.Navigation")
        {
        }

        /// <summary>
        /// The same enum is given to GetEntitiesValues and used as the lookup key for each slot, so
        /// adding or renaming a member changes both the declared entities and those lookups.
        /// </summary>
        public override IReadOnlyList<string> Entities => EnumToStrings(typeof(NavigationEntities));

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            // Each table maps a spoken term to an element using the default comparer, so matching
            // is case-sensitive: "Heading" would not find "heading".
            var UIATable = new Dictionary<string, JAWSNavigateElement> { { "comment", JAWSNavigateElement.JAWSNavigateElement_Comment }, { "grammatical error", JAWSNavigateElement.JAWSNavigateElement_GrammaticalError }, { "spelling error", JAWSNavigateElement.JAWSNavigateElement_SpellingError }, { "section", JAWSNavigateElement.JAWSNavigateElement_Section }, { "table", JAWSNavigateElement.JAWSNavigateElement_Table }, { "page", JAWSNavigateElement.JAWSNavigateElement_Page }, { "heading", JAWSNavigateElement.JAWSNavigateElement_Heading }, { "field", JAWSNavigateElement.JAWSNavigateElement_Field } };
            var outlookTable = new Dictionary<string, JAWSNavigateElement> { { "reply", JAWSNavigateElement.JAWSNavigateElement_Reply } };
            var HTMLTable = new Dictionary<string, JAWSNavigateElement> { {"glanceHighlight", JAWSNavigateElement.JAWSNavigateElement_GlanceHighlight}, {"placeMarker", JAWSNavigateElement.JAWSNavigateElement_PlaceMarker}};
            // Only these four direction terms are recognised; any other value, or none, leaves the
            // direction at None further down.
            var directionTable = new Dictionary<string, JAWSNavigateDirection> { {"first", JAWSNavigateDirection.JAWSNavigateDirection_First}, {"last", JAWSNavigateDirection.JAWSNavigateDirection_Last}, {"prior", JAWSNavigateDirection.JAWSNavigateDirection_Prior}, {"next", JAWSNavigateDirection.JAWSNavigateDirection_Next}};

            // Only the first value of each slot is used; absent values are handled as null or
            // whitespace in the checks below.
            var valuesTable = EntityHelper.GetEntitiesValues<NavigationEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            string direction = EntityHelper.GetFirstEntity(valuesTable, NavigationEntities.moveDirection);
            string wordElement = EntityHelper.GetFirstEntity(valuesTable, NavigationEntities.WordObject);
            string outlookElement = EntityHelper.GetFirstEntity(valuesTable, NavigationEntities.OutlookObject);
            string HTMLElement = EntityHelper.GetFirstEntity(valuesTable, NavigationEntities.HTMLObject);
            string glanceType = EntityHelper.GetFirstEntity(valuesTable, NavigationEntities.glanceHighlightType);

            // Pairs each term table with the term from its own slot, so "reply" heard in the
            // WordObject slot finds nothing. Null terms are stored as empty strings.
            var elementTableMapToTerm = new Dictionary<Dictionary<string, JAWSNavigateElement>, string>() { { UIATable, wordElement ?? string.Empty }, { outlookTable, outlookElement ?? string.Empty }, { HTMLTable, HTMLElement ?? string.Empty } };
            
            var element = JAWSNavigateElement.JAWSNavigateElement_None;
            
            // The first pair whose term is present in its table sets the element and stops the
            // loop, so if several slots match only one is used; with no match the element stays
            // None.
            foreach(var elementPair in elementTableMapToTerm)
            {
                string term = elementPair.Value;
                Dictionary<string, JAWSNavigateElement> table = elementPair.Key;

                if (!string.IsNullOrWhiteSpace(term)&&table.ContainsKey(term) )
                {
                    element = table[term];
                    break;
                }
            }

            // The glance type only refines an element already resolved to glanceHighlight:
            // HTMLObject "glanceHighlight" plus glanceHighlightType "mostRecent" becomes
            // MostRecentGlanceHighlight, while "mostRecent" on its own changes nothing.
            if( element == JAWSNavigateElement.JAWSNavigateElement_GlanceHighlight && glanceType == "mostRecent" )
            {
                element = JAWSNavigateElement.JAWSNavigateElement_MostRecentGlanceHighlight;
            }
            
            var directionElement = JAWSNavigateDirection.JAWSNavigateDirection_None;
            if (!string.IsNullOrWhiteSpace(direction) && directionTable.ContainsKey(direction))
            {
                directionElement = directionTable[direction];
            }

            // This first check uses the direction as spoken, which may be None. For example
            // "reply" with no direction fails here because Reply accepts only Next and Prior. A
            // command with neither element nor direction also fails.
            if (!IsDirectionSupported(directionElement, element))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string text = string.Format("The value of {0} is {1} and isn't supported by the element", NavigationEntities.moveDirection, direction );
                    intentHandlerCallbacks?.DiagnosticOutput(text);
                }
                return false;
            }

            // A direction is filled in only after an unspecified one has passed the check above;
            // the place marker is skipped because it accepts only None. Example: "heading" alone
            // passes through the switch's fallback and then navigates with Next.
            if( element !=  JAWSNavigateElement.JAWSNavigateElement_PlaceMarker && directionElement == JAWSNavigateDirection.JAWSNavigateDirection_None)
            {
                directionElement = JAWSNavigateDirection.JAWSNavigateDirection_Next;
                // Checks again because the direction has just changed from None to Next.
                if (!IsDirectionSupported(directionElement, element))
                {
                    if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                    {
                        string text = string.Format("The value of {0} isn't specified, but \"next\" isn't a supported direction by the element", NavigationEntities.moveDirection);
                        intentHandlerCallbacks?.DiagnosticOutput(text);
                    }
                    return false;
                }
            }



            return await NavigateAsync(voiceCommandInfo, targetClientOnly, directionElement, element);
        }

        /// <summary>
        /// None accepts only Next. Grammatical and spelling errors reject First and Last. Reply and
        /// both glance highlight kinds accept only Next and Prior. Comment accepts anything but
        /// None, and the place marker accepts only None. Elements without a case, such as heading,
        /// table or page, reach the final return and accept any direction.
        /// </summary>
        private bool IsDirectionSupported(JAWSNavigateDirection direction, JAWSNavigateElement element)
        {
            switch (element)
            {
                case JAWSNavigateElement.JAWSNavigateElement_None: 
                    if (direction == JAWSNavigateDirection.JAWSNavigateDirection_Next)
                    { return true; }
                    else
                    { return false; }
                    
                case JAWSNavigateElement.JAWSNavigateElement_GrammaticalError:
                case JAWSNavigateElement.JAWSNavigateElement_SpellingError:
                    if( direction == JAWSNavigateDirection.JAWSNavigateDirection_First || direction == JAWSNavigateDirection.JAWSNavigateDirection_Last)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case JAWSNavigateElement.JAWSNavigateElement_Reply:
                case JAWSNavigateElement.JAWSNavigateElement_GlanceHighlight:
                case JAWSNavigateElement.JAWSNavigateElement_MostRecentGlanceHighlight:
                    if (direction == JAWSNavigateDirection.JAWSNavigateDirection_Next || direction == JAWSNavigateDirection.JAWSNavigateDirection_Prior)
                    { return true; }
                    else
                    { return false;  }
                case JAWSNavigateElement.JAWSNavigateElement_Comment:
                    if( direction == JAWSNavigateDirection.JAWSNavigateDirection_None)
                    { return false; }
                    return true;
                case JAWSNavigateElement.JAWSNavigateElement_PlaceMarker:
                    if (direction == JAWSNavigateDirection.JAWSNavigateDirection_None)
                    { return true; }
                    return false;
            }

            return true;
        }
    }
}
