/*
 * Builds a MathML grammar out of parser combinators and returns its top parser, which skips
 * leading XML declaration, doctype and processing-instruction nodes and then matches a math
 * element. Tag parsers are declared first. Recursive rules are created empty so that later
 * definitions can refer to them, and each tag's child grammar is attached afterwards with the
 * slash-assign operator. Bracketed Action members tie a match to a method on one shared Action
 * instance. Token, fence, script, fraction, stack and table grammars feed into row, which together
 * with stacks and tables forms the content of math.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace MathServer
{
	static class MathMLGrammar
	{
		static public Parser<Element> GetParser()
		{
			// One Action instance serves every parser below, so any state it holds spans the whole
			// parse of a document.
			Action action = new Action();
			//**Tags
			TagParser<Element> mathMLElement = "math";  //tag parser for "math" element
			TagParser<Element> mn = "mn";
			TagParser<Element> mo = "mo";
			TagParser<Element> mi = "mi";
			TagParser<Element> mtext = "mtext";
			TagParser<Element> mstring = "ms";
			TagParser<Element> mrow = "mrow";
			TagParser<Element> mstyle = "mstyle";   //scriptlevel/displaystyle stuff-- no need to differentiate during parsing
			TagParser<Element> mfrac = "mfrac";
			TagParser<Element> mstack = "mstack";
			TagParser<Element> msrow = "msrow";
			TagParser<Element> msgroup = "msgroup";
			TagParser<Element> msline = "msline";
			TagParser<Element> mscarries = "mscarries";
			TagParser<Element> mscarry = "mscarry";
			TagParser<Element> none = "none";
			TagParser<Element> mlongdiv = "mlongdiv";
			TagParser<Element> msup = "msup";
			TagParser<Element> msub = "msub";
			TagParser<Element> msubsup = "msubsup";
			// mover, munder and munderover each get two tag parsers for the same name because each
			// carries a different child grammar: one whose first child is not an infix operator,
			// and one whose first child is an infix operator.
			TagParser<Element> mover1 = "mover";
			TagParser<Element> mover2 = "mover";
			TagParser<Element> munder1 = "munder";
			TagParser<Element> munder2 = "munder";
			TagParser<Element> munderover1 = "munderover";
			TagParser<Element> munderover2 = "munderover";
			TagParser<Element> msqrt = "msqrt";
			TagParser<Element> mroot = "mroot";
			TagParser<Element> mfenced = "mfenced";
			TagParser<Element> menclose = "menclose";
			TagParser<Element> mphantom = "mphantom";
			TagParser<Element> mspace = "mspace";
			TagParser<Element> mglyph = "mglyph";
			TagParser<Element> semantics = "semantics";
			TagParser<Element> mtable = "mtable";
			TagParser<Element> mtr = "mtr";
			TagParser<Element> mlabeledtr = "mlabeledtr";
			TagParser<Element> mtd = "mtd";
			TagParser<Element> maligngroup = "maligngroup";
			TagParser<Element> malign = "malign";
			TagParser<Element> malignmark = "malignmark";


			//**Rules for recursive grammar definition
			var unknownElement = new UnknownTagParser<Element>();   //for simple tags we don't recognize
			var row = new Rule<Element>();  //grammar for simple row that maps into an <mrow>
			var expression = new Rule<Element>();  //grammar for an <mrow>'s children
			// These are Rule objects so they can be used before their %= definitions further down,
			// which lets the grammar refer to itself recursively.
			var polyTerm = new Rule<Element>();
			var any = new Rule<Element>();
			var maybeInvisibles = new Rule<Element>();
			var table = new Rule<Element>();

			//** Useful defs **/
			var endOfInput = new EndOfInputParser<Element>();
			EpsilonParser<Element> epsilon = new EpsilonParser<Element>();

			var textNodeType = (XMLNodeTypeParser<Element>)XmlNodeType.Text;
			var entityReferenceType = (XMLNodeTypeParser<Element>)XmlNodeType.EntityReference;
			var processingInstructionType = (XMLNodeTypeParser<Element>)XmlNodeType.ProcessingInstruction;
			var xmlDeclarationType = (XMLNodeTypeParser<Element>)XmlNodeType.XmlDeclaration;
			var documentTypeType = (XMLNodeTypeParser<Element>)XmlNodeType.DocumentType;

			// An explicit mrow whose children are parsed with row, with action.Row attached.
			var rowElement = (mrow / row)[action.Row];
			mstyle /= -row;
			TagParser<Element> styleElement = mstyle;

			//any parser may be preceded by an alignment group marker
			AlignmentDelegate alignable = p => ((maligngroup | malign) > p)[action.AlignGroup] | p;

			// Tags that are not recognised are still descended into, and their children are parsed
			// as row content.
			unknownElement /= -row[action.Unknown];

			//**token elements
			mglyph /= endOfInput;
			var glyph = mglyph[action.Glyph];
			// Token content is a text node, entity references, glyphs, or nothing at all, since
			// endOfInput lets an empty token such as <mo/> match.
			var operatorSubChild = textNodeType | +entityReferenceType | +glyph | endOfInput;
			mo /= operatorSubChild;
			mn /= operatorSubChild;
			mi /= operatorSubChild;
			mtext /= operatorSubChild;
			mstring /= operatorSubChild;
			var number = mn[action.Number];
			var identifier = mi[action.Identifier];

			//**fences
			var openParen = alignable(mo & "(");
			var closeParen = alignable(mo & ")");
			var parens = openParen | closeParen;

			var openBracket = alignable(mo & "[");
			var closeBracket = alignable(mo & "]");
			var brackets = openBracket | closeBracket;

			var openBrace = alignable(mo & "{");
			var closeBrace = alignable(mo & "}");
			var braces = openBrace | closeBrace;

			var fence = (parens | brackets | braces)[action.Operator];
			var leftFenceOperator = openParen | openBracket | openBrace;

			var applyFunctionMo = alignable(mo & "\u2061"); //SPECIAL-- the ApplyFunction char
			var invTimesMo = alignable(mo & "\u2062");  //SPECIAL-- the Times char
			var invSeparatorMo = alignable(mo & "\u2063");  //SPECIAL-- the Separator char
			var invPlusMo = alignable(mo & "\u2064");  //SPECIAL-- the Plus char
			var anyInvisibles = invTimesMo | invSeparatorMo | invPlusMo | applyFunctionMo;
			// A prefix operator is any mo that is neither a fence nor one of the four invisible
			// operators.
			var prefixedToken = alignable(mo[action.PrefixOperator] - fence - anyInvisibles);
			// Defined further down, once under2, over2 and underOver2 exist, because an operator
			// may itself be an munder, mover or munderover whose first child is an operator.
			var infixOperator = new Rule<Element>();
			var mtextToken = alignable(mtext[action.Text]);
			var stringToken = alignable(mstring[action.StringLiteral]);
			var numberOrIdentifier = number | identifier;

			// Builds the grammar for a row bracketed by a pair of fence operators, such as ( a + b
			// ). The contents alternate terms and infix operators, and they stop at end of input
			// or at the closing fence, which is matched by the outer sequence.
			FenceGrammarDelegate DelimitedRowGrammar = (leftFence, closingFence) =>
			{
				Rule<Element> delimitedContents = new Rule<Element>();
				delimitedContents %= (polyTerm | leftFenceOperator) > -(infixOperator > delimitedContents)
					> (endOfInput | ParserFunctions<Element>.Matches(closingFence) | -(any > -delimitedContents));
				return leftFence[action.Operator] > -(delimitedContents > closingFence[action.Operator]);
			};
			var delimitedParens = DelimitedRowGrammar(openParen, closeParen);
			var delimitedBrackets = DelimitedRowGrammar(openBracket, closeBracket);
			var delimitedBraces = DelimitedRowGrammar(openBrace, closeBrace);
			// Each of the three bracketed forms becomes one implied row.
			var delimited = (delimitedParens | delimitedBrackets | delimitedBraces)[action.ImpliedRow];

			// These are the children allowed in scripts, fractions, roots, semantics and mfenced.
			// Invisible operators are not among them.
			var visibleExpression = maligngroup | fence | infixOperator | expression | mtextToken | stringToken | unknownElement;

			mfenced /= ~visibleExpression;
			var fenced = mfenced[action.Fenced];

			menclose /= row;
			var enclose = menclose[action.Enclosed];

			//binary and ternary operators
			msup /= visibleExpression > visibleExpression[action.Superscript];
			msub /= visibleExpression > visibleExpression[action.Subscript];
			msubsup /= visibleExpression > visibleExpression[action.SubscriptSuperScript_Subscript]
				> visibleExpression[action.SubscriptSuperScript_Superscript];

			// Subtracting infixOperator keeps munder1 from taking an operator as its first child.
			// That case is left to munder2, which is reached through infixOperator.
			munder1 /= visibleExpression - infixOperator > visibleExpression;
			munder2 /= infixOperator > visibleExpression;
			mover1 /= visibleExpression - infixOperator > visibleExpression;
			mover2 /= infixOperator > visibleExpression;
			munderover1 /= visibleExpression - infixOperator > visibleExpression > visibleExpression;
			munderover2 /= infixOperator > visibleExpression > visibleExpression;

			msqrt /= row;
			// The first child is tagged action.Radicant and the second action.Radical, following
			// the base-then-index order of mroot.
			mroot /= visibleExpression[action.Radicant] > visibleExpression[action.Radical];

			var superscript = msup[action.ImpliedRow];
			var subscript = msub[action.ImpliedRow];
			var subsup = msubsup[action.SubscriptSuperScript];
			var under1 = munder1[action.Under];
			var under2 = munder2[action.Under];
			var over1 = mover1[action.Over];
			var over2 = mover2[action.Over];
			var underOver1 = munderover1[action.UnderOver];
			var underOver2 = munderover2[action.UnderOver];
			var squareRoot = msqrt[action.SquareRoot];
			var root = mroot[action.Root];

			// An infix operator is an mo that is neither a fence nor invisible, or an under, over
			// or underover element whose first child is an operator.
			infixOperator %= alignable(mo[action.Operator] - fence - anyInvisibles | under2 | over2 | underOver2);

			var numerator = visibleExpression[action.Numerator];
			var denominator = visibleExpression[action.Denominator];
			mfrac /= numerator > denominator;
			var strictFraction = mfrac[action.Fraction];

			semantics /= visibleExpression;

			//**set up grammar rules
			expression %= alignable(rowElement | superscript | subscript | subsup | under1 | over1 | underOver1
				| squareRoot | root | strictFraction | fenced | delimited | enclose | styleElement
				| mphantom | mspace | numberOrIdentifier | semantics | table);

			// A term with optional prefix operators, for example - x, grouped into an implied row.
			var prefixedTerm = (-prefixedToken > expression)[action.ImpliedRow];
			// Function application is an expression followed by one or more ApplyFunction markers,
			// each with an argument, as in sin U+2061 x.
			var functionApplication = expression > +(applyFunctionMo > expression[action.ApplyFunction]);
			// A product is a leading term followed by factors, each with an optional
			// InvisibleTimes before it. Factors exclude operators, fences and invisibles, so 2 x
			// and 2 U+2062 x each become one implied row.
			var product = ((functionApplication | prefixedTerm)
				> +(-invTimesMo > ((functionApplication | expression) - infixOperator - fence - anyInvisibles)))[action.ImpliedRow];
			// A mixed number, such as 3 followed by an mfrac for 1/2 with an optional
			// InvisiblePlus between them. The fraction is tagged action.FractionForMixedNumber.
			var mixedNumber = (prefixedTerm > -invPlusMo > alignable(strictFraction[action.FractionForMixedNumber]))[action.ImpliedRow];

			// mixedNumber and product are listed ahead of functionApplication and prefixedTerm,
			// which are their own leading parts.
			polyTerm %= mixedNumber | product | functionApplication | prefixedTerm;
			any %= polyTerm | infixOperator | anyInvisibles | fence | mtextToken | stringToken | unknownElement;
			// A polyTerm, then operator-and-term continuations, ending at end of input or handing
			// the rest to any and row.
			maybeInvisibles %= polyTerm > -(infixOperator > maybeInvisibles) > (endOfInput | -(any > -row));
			// The second alternative is a looser sequence of any items for rows that
			// maybeInvisibles does not fit, and it must consume all input.
			row %= maybeInvisibles | ((any > -row) > endOfInput);

			//**stacks and long division (child grammars first: an action parser copies its tag; msgroup nests through a rule)
			var stackChildren = new Rule<Element>();
			// An msrow holds operators, empty columns from none, and numbers, each tagged with a
			// stack action.
			msrow /= +(infixOperator | none[action.StackEmptyColumn] | number[action.StackNumber]);
			mscarry /= number | none;
			var mscarryParser = mscarry[action.StackCarry];	//mscarry occurs in mscarries
			mscarries /= +(none[action.StackEmptyColumn] | mscarryParser | number[action.StackCarry]);
			msgroup /= stackChildren;
			mstack /= stackChildren;
			var stackParser = mstack[action.Stack];
			var msrowParser = msrow[action.StackRow];
			var msgroupParser = msgroup[action.StackGroup];
			var mslineParser = msline[action.StackLine];
			var mscarriesParser = mscarries[action.StackCarries];

			//these are legal children of mstack and msgroup
			var stackChild = msgroupParser | msrowParser | mslineParser | mscarriesParser
				| number[action.StackNumber][action.StackRow];  //needed to lift it to an mtr
			stackChildren %= +stackChild;

			// The children of mlongdiv come in order: the divisor, then a quotient or an empty
			// none, then one or more children that form the dividend.
			mlongdiv /= stackChild[action.Divisor] > (stackChild[action.Quotient] | none[action.EmptyQuotient])
				> (+stackChild)[action.Dividend];
			var mlongdivParser = mlongdiv[action.LongDivision];

			// A stack or long division may sit inside mstyle. A new tag parser is built from the
			// string because the existing mstyle parser already has row as its child grammar.
			var styledStack = (TagParser<Element>)"mstyle" / (stackParser | mlongdivParser);
			var stackOrLongDivision = stackParser | mlongdivParser | styledStack;

			//**tables
			mtd /= row;
			var mtdElement = mtd[action.TableCell];
			mtr /= +mtdElement;
			var mtrElement = mtr[action.TableRow];
			// A labelled row needs a label cell plus at least one more cell.
			mlabeledtr /= mtdElement > +mtdElement;
			var mlabeledtrElement = mlabeledtr[action.TableRowWithLabel];
			mtable /= +(mtrElement | mlabeledtrElement);
			table %= mtable[action.Table];
			var styledTable = (TagParser<Element>)"mstyle" / table;
			// A table is accepted at the top level only if nothing follows it.
			var wholeTable = (table | styledTable) > endOfInput;

			//tops out with <math> at top level
			mathMLElement /= stackOrLongDivision | wholeTable | row;

			// action.Math is attached to the math element itself, and this composed parser is what
			// callers get.
			return ~(xmlDeclarationType | documentTypeType | processingInstructionType) > mathMLElement[action.Math];
		}

		/// <summary>
		/// Writes a fixed message to the console and reads neither node nor elements.
		/// </summary>
		private static void Test(XmlNode node, ref List<Element> elements)
		{
			Console.WriteLine("Got function operator");
		}
	}
}
