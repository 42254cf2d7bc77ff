using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Xml;

namespace MathServer {
  /// <summary>
  /// This class is part of a semi-generic framework that allows arbitrary data to be
  /// constructed from an arbitrary XML snippet based on matching XML patterns. It somewhat
  /// mimics boost xpressive's domain specific language philosophy but limits it xml
  /// parsing and constructing using C#.NET or VB.NET operator overloading.
  /// 
  /// In particular, the Parser<> class (this class) represents a parser object that
  /// is capable of matching a single XML snippet. If it is able to match that 
  /// snippet object, it is possible to construct an object with values that then may
  /// be propigated up a parse tree to populate another object and so on. Results are
  /// handed back through the value field, and the iterator being matched is passed
  /// by ref so a successful match can advance it.
  /// 
  /// This class itself does not do anything, other than serve as a polymorphic base class
  /// for all the specific Parser implementations that exist (there are ParserBase<> and
  /// TagParser<>, ActionParser<>, and a host of other classes which derive from the ParserBase<>
  /// class based on their specific behavior).
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal abstract class Parser<ValueT>: IParserCloneable<Parser<ValueT>> where ValueT: class {
    ///<summary>
    /// This defines the work done by an action (in particular in the ActionParser<> class).
    /// The idea is that an action delegate lets you do something at a given point in the
    /// parse tree based on the current XmlNode or other values provided by the parser framework.
    /// </summary>
    public delegate void ActionDelegate(XmlNode node, ref List<ValueT> result);

    /// <summary>
    /// This variable represents the value or object that this parser has constructed
    /// from the XML snippet it was able to match.
    /// </summary>
    public List<ValueT> value;

    /// <summary>
    /// This method "primes" the parser's expression templates so that the parser
    /// will be able to successfully match the first XmlNode passed to it (if it
    /// is able to do so otherwise). In particular, if you are matching 'n' XmlNodes
    /// and have 'm' parsers in your grammar, you need to call Match() 'm*n' times 
    /// (however, you should try to make that a while loop that iterates until any
    /// pass over the grammar fails to match a node). It seems to be a little
    /// counter-intuitive, but unlike the old fashioned idea of a finite-state
    /// automata that remembers its current state, matching in this framework happens
    /// by matching a rule in the grammar against an object, indicating how many times
    /// it was successfully able to match that rule. The next pass actually 
    /// uses the number of times a given rule is matched to adjust what rules will
    /// attempt to match the next pass. 90% of the time if you precede Match attempts
    /// with attempts to match every rule in your grammar it should operate as expected.
    /// Note that when matching rules, they will try to match in the order in which
    /// they are added to the grammar, so you want a rule later in the grammar to
    /// want to match the input before a rule earlier in the grammar matches the
    /// input and it will consume the nodes, which happens very easy with KleenNodeList
    /// parsers which accept a rule and match that rule zero or more times.
    /// </summary>
    /// <param name="it">A XmlNodeList tracked by using an XmlNodeListIterator
    /// instance which may or may not be able to match this parser. This 
    /// method will not modify the passed in iterator unless the parser can
    /// successfully match the provided node.</param>
    /// <returns>True if the parser was able to match the provided node, false otherwise.
    /// If the parser could successfully match the provided node it sets the value field
    /// member to the object that the XML snippet constructed.</returns>
    public abstract bool Match(ref XmlNodeListIterator it);

    /// <summary>
    /// All parsers should be cloneable such that you can pass a dynamically allocated
    /// parser by value off to a parser you are constructing and the new parser
    /// can hold onto it (by value) knowing it doesn't need to free the dynamically
    /// allocated memory in the destructor.
    /// </summary>
    /// <returns>A clone of the parser.</returns>
    public abstract Parser<ValueT> Clone();
  }

  /// <summary>
  /// This class helps with knitting the various parser types together so the operators
  /// can quickly return an instance that provides all type information necessary to
  /// build a parser. It essentially just implements the stuff that all implementors should
  /// support so every Parser implementor does not need to provide the same method over and
  /// over again. It also hard-codes the operators allowed in the parser framework.
  /// </summary>
  /// <typeparam name="T">This needs to be the type of thing being instantiated so the
  /// methods know what kind of thing it is returning.</typeparam>
  /// <typeparam name="ValueT">The type of object the parser will attempt to build from
  /// the matched XML snippet.<</typeparam>
  internal abstract class ParserBase<T, ValueT>: Parser<ValueT>
  where T: ParserBase<T, ValueT>
  where ValueT: class, new() {
    /// <summary>
    /// The "or" operator. It tries to match the left parser and if that fails it tries
    /// to match the right -- if either match it propigates the XML snippet's constructed
    /// object to the rest of the parser tree.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static OrParser<ValueT> operator |(ParserBase<T, ValueT> p1, Parser<ValueT> p2) {
      // The OrParser constructor clones each operand, so later changes to p1 or p2 do not reach
      // the combined parser. A Rule operand is the exception, because its Clone returns the same
      // object.
      return new OrParser<ValueT>(p1, p2);
    }

    /// <summary>
    /// The "and" operator overload. The operator tries to match the left parser and,
    /// if it succeeds, tries to match the right parser. This is non-commutative --
    /// to achieve commutativity wrap a grammar rule with an "or" with would be commutative.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static SequenceParser<ValueT> operator >(ParserBase<T, ValueT> p1, Parser<ValueT> p2) {
      // C# evaluates a > b > c as (a > b) > c, so a chain nests SequenceParsers to the left and
      // still matches a, then b, then c, in that order.
      return new SequenceParser<ValueT>(p1, p2);
    }

    /// <summary>
    /// We don't want a temporal reverse and operator since that is not how most people
    /// read an expression that is specified in a BNF style of grammar.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static SequenceParser<ValueT> operator <(ParserBase<T, ValueT> p1, Parser<ValueT> p2) {
      // C# requires operator < whenever operator > is declared. This one exists only for that
      // pairing and throws as soon as a grammar expression uses it.
      throw new Exception("The '<' operator is not allowed.");
    }

    /// <summary>
    /// This implements the unary operator plus. It does plus(p1).
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static PlusParser<ValueT> operator +(ParserBase<T, ValueT> p) {
      return new PlusParser<ValueT>(p);
    }

    /// <summary>
    /// Implements the minus operator -- it parses the left parser as long as it
    /// does not also match the right parser.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static MinusParser<ValueT> operator -(ParserBase<T, ValueT> p1, Parser<ValueT> p2) {
      return new MinusParser<ValueT>(p1, p2);
    }

    /// <summary>
    /// The unary form of the minus operator makes the supplied parser optional.
    /// It tries to match the supplied parser, but if it can't it still succeeds.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static OptionalParser<ValueT> operator -(ParserBase<T, ValueT> p) {
      // Unary minus builds an OptionalParser. Binary minus builds a "match A unless B" parser, so
      // the two differ despite sharing the symbol.
      return new OptionalParser<ValueT>(p);
    }

    /// <summary>
    /// The not operator. This first tries to match the supplied parser, and if it
    /// fails, it consumes one node from the input XmlNodeListIterator and succeedes.
    /// If it succeeds, the method fails. This framework essentially assumes that you
    /// will try to match rules from your grammar against the root XML node, so you
    /// probably want a fail-safe somewhere in your grammar -- it will take forever
    /// to parse every single node one by one using this method.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static NotParser<ValueT> operator !(ParserBase<T, ValueT> p) {
      // !p consumes exactly one node when p fails at that position, and it never matches at end of
      // input.
      return new NotParser<ValueT>(p);
    }

    /// <summary>
    /// The unary form of the tilde operator implements a zero or more
    /// parser Kleene parser. It tries to match the parser it wraps repeatedly
    /// until it fails to match.
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public static KleeneParser<ValueT> operator ~(ParserBase<T, ValueT> p) {
      // ~p succeeds even on empty input, so it can serve as the child of a leaf TagParser.
      return new KleeneParser<ValueT>(p);
    }

    /// <summary>
    /// This returns a parser that will call the supplied list of actions after a match
    /// has been made.
    /// </summary>
    /// <param name="actions"></param>
    /// <returns></returns>
    public ActionParser<ValueT> this[params ActionDelegate[] actions] {
      // Written as p[action1, action2]. The actions run in that order after p matches, and each
      // receives the first node of the match.
      get {
        Debug.Assert(actions != null);
        return new ActionParser<ValueT>(this, actions);
      }
    }

    #region Some conviennce methods for dealing with matching and returning objects

    /// <summary>
    /// This little helper is used by the framework in the ParserBase<> class to
    /// propigate return results up a parse tree. Expect(true) because no parser 
    /// should call this method with a zero length array being passed in for the source.
    /// </summary>
    /// <param name="target"></param>
    /// <param name="source"></param>
    private static void Propigate(ref List<ValueT> target, List<ValueT> source) {
      // A null source means the child produced nothing. The target is left untouched and may still
      // be null.
      if(source == null) {
        return;
      }
      // Value lists are kept either null or non-empty, because a target list is only created when
      // there is something to add.
      Debug.Assert(source.Count > 0);
      if(target == null) {
        target = new List<ValueT>();
      }
      // Objects are appended by reference and in order. For example, target [a] plus source [x, y]
      // gives [a, x, y].
      foreach(ValueT obj in source) {
        target.Add(obj);
      }
    }

    /// <summary>
    /// See the notes on propigation above. Just does null checking and calls
    /// the to the main propigation method.
    /// </summary>
    /// <param name="target"></param>
    /// <param name="source"></param>
    protected static void Propigate(ref List<ValueT> target, Parser<ValueT> source) {
      // A null parser throws here, but a parser whose value is null is accepted and adds nothing.
      if(source == null) {
        throw new Exception("Null passed to Parser<>.Propigate.");
      }
      Propigate(ref target, source.value);
    }

    /// <summary>
    /// In a lot of cases, the parser knows exactly what its return value is because it
    /// knows exactly what object its sub clauses produced. In that case there does not
    /// need to be any propigation. This method helps with that, and just does the null
    /// checking for you.
    /// </summary>
    /// <param name="source"></param>
    protected void Propigate(Parser<ValueT> source) {
      // A new list is built rather than sharing source.value, so a parent appending to this.value
      // never alters the child's list. When the child's value is null, this.value becomes null and
      // any earlier result is overwritten.
      List<ValueT> value = null;
      Propigate(ref value, source.value);
      this.value = value;
    }

    /// <summary>
    /// Convience method for calling a parser tries to match.
    /// </summary>
    /// <param name="it"></param>
    /// <param name="p"></param>
    /// <returns></returns>
    protected static bool Match(ref XmlNodeListIterator it, Parser<ValueT> p) {
      if(p == null) {
        throw new Exception("Null parser passed to ParserBase.Match.");
      }
      // The child runs on a copy because ++ on XmlNodeListIterator mutates the object in place.
      // Without the copy, a child that advanced and then failed would leave the caller's iterator
      // moved.
      XmlNodeListIterator cpy = new XmlNodeListIterator(it);
      if(!p.Match(ref cpy)) {
        return false;
      }
      // Only on success does the caller's variable take the advanced copy.
      it = cpy;
      return true;
    }
    #endregion
  }

  /// <summary>
  /// This class matches a single XmlNode tag of XmlNodeType.Element type that has a given
  /// string tag name. It additionally can add support for a child object supplied by
  /// any other parser using the '/' operator overload, i.e. Tag&lt;MyObject&gt;("HI")/kid1 |
  /// kid2 wouldn't try to match the option of HI unless a kid1 or kid2 child node (or chain
  /// of XmlNodes) was found in the root XmlNode's sub-tree (i.e. this method may advance
  /// the document by more than one node if there are dependent child nodes that are
  /// required). The generic ValueT argument supplied must implement
  /// IAddChildren&lt;ValueT&gt;.
  /// </summary>
  /// <typeparam name="ValueT">The target type of the type of result produced by a successful
  /// match. The type used here must implement IAddChildren&lt;ValueT&gt;.</typeparam>
  internal class TagParser<ValueT>: ParserBase<TagParser<ValueT>, ValueT>
  where ValueT: class, IAddChildren<ValueT>, new() {
    private readonly string m_tag;
    private string m_content;
    private Parser<ValueT> m_childParser;

    /// <summary>
    /// Not meant to be used directly -- instead match against a Tag&lt;ValueT&gt;
    /// created implicitly from passing a string into a template parameter for one
    /// of the operators.
    /// </summary>
    /// <param name="s"></param>
    public TagParser(string s) {
      // XML names are never empty and never contain spaces, so a tag like that could never equal a
      // node's Name.
      if(s.Length < 1) {
        throw new Exception("Empty Tag created");
      }
      if(s.Contains(' ')) {
        throw new Exception("Tag " + s + " contains space character.");
      }
      m_tag = s;
    }

    /// <summary>
    /// Used by Clone and operator &amp;. A null child is allowed, and a non-null one is cloned so
    /// that copies never share a child.
    /// </summary>
    private TagParser(string tag, string content, Parser<ValueT> parser) {
      m_tag = tag;
      m_content = content;
      if(parser != null) {
        m_childParser = parser.Clone();
      }
    }

    public override Parser<ValueT> Clone() {
      return new TagParser<ValueT>(m_tag, m_content, m_childParser);
    }

    /// <summary>
    /// This feature lets you pass strings directly into templates parameters
    /// Given a slash operator overload like:
    /// Tag&lt;MyClass&gt; something = ("HI") / somethingElse
    /// 
    /// "HI" is implicitly cast to a tag. Dynamic memory allocation
    /// is used under the hood to handle this, but you don't need to worry
    /// about it since you should always prefix your constructions with 
    /// a "Parser&lt;ValueT Name>" type thing anywhere this feature is used.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static implicit operator TagParser<ValueT>(string s) {
      // Each conversion goes through the public constructor, so a converted string gets the same
      // empty and space checks.
      return new TagParser<ValueT>(s);
    }

    /// <summary>
    /// Tries to match a single tag of the supplied type. If this matches it advances
    /// the iterator forward by a node.
    /// </summary>
    /// <param name="it"></param>
    /// <returns></returns>
    public override bool Match(ref XmlNodeListIterator it) {
      // An exhausted or empty iterator never matches, and nothing is consumed.
      if(!it) {
        return false;
      }

      // This method only handles XmlNodes that are representing an XML element.
      XmlNode node = it;
      // String inequality is ordinal and case-sensitive, so the tag "mi" does not match a node
      // named "MI".
      if(m_tag != node.Name) {
        return false;
      }
      // The text condition is checked before any child parsing, so a mismatch fails without
      // running the child parser.
      if(!TryMatchTextCondition(node)) {
        return false;
      }

      // If there is no child parser, then this parser must just be matching that
      // a tag/node exists with the supplied name. On that basis, consume the
      // node and move on.
      if(m_childParser == null) {
        // Exactly one node is consumed, and its children are not inspected.
        ++it;
        return true;
      }

      // The is slightly awkward because the m_childParser may want to match a b c d,
      // and those elements may be inside this parser's tag (i.e. <this parser node>
      // a b c d <this parser node>). If that is the case, we want to use explode
      // it's child nodes, (which may return the root node given no child nodes exist).
      // It might make sense to call it's child nodes method ALWAYS, since that method
      // may in fact just return the root node again... but my initial design
      // calls for it only to automatically deal with this being a leaf.
      if(!node.HasChildNodes) {
        // A leaf gets an empty iterator. Only child parsers that succeed on no input
        // (KleeneParser, OptionalParser, EpsilonParser, EndOfInputParser) let a leaf tag match; a
        // child TagParser makes it fail.
        XmlNodeListIterator singleNodeList = new XmlNodeListIterator();
        if(!m_childParser.Match(ref singleNodeList)) {
          return false;
        }
        // This parser's value is replaced with a copy of the child's value. That copy is null
        // when, for example, a Kleene child matched nothing.
        Propigate(m_childParser);
        ++it;
        return true;
      }

      // Otherwise the normal case (which should be the working case most of the
      // time) is to make this node's children explode into a node list that
      // the child parser can use to match, and if it is able to, consume
      // this node and move on.
      XmlNodeListIterator it2 = node.ChildNodes;
      // The child works on its own iterator over the children, so the outer iterator moves by one
      // node however many children are consumed. Leftover children do not cause failure unless the
      // child grammar ends with an EndOfInputParser.
      if(!m_childParser.Match(ref it2)) {
        return false;
      }
      Propigate(m_childParser);
      ++it;
      return true;
    }

    /// <summary>
    /// This slightly awkward syntax allows child parsers to be attached to a
    /// Tag parser so the Tag parser attempts to match a node with the right
    /// tag and then explodes that node's child nodes and attempts to match the
    /// child parser with that node list.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static TagParser<ValueT> operator /(TagParser<ValueT> p1, Parser<ValueT> p2) {
      if(p1 == null) {
        throw new Exception("Parameter p1 was null in TagParser / operator");
      }
      if(p2 == null) {
        throw new Exception("Parameter p2 was null in TagParser / operator");
      }
      // p1 itself is modified and returned. A TagParser held in a variable therefore keeps this
      // child afterwards and rejects a second '/'. p2 is stored as a clone.
      if(p1.m_childParser != null) {
        throw new Exception("TagParser / operator: a child parser was already set.");
      }
      p1.m_childParser = p2.Clone();
      return p1;
    }

    /// <summary>
    /// This allows text conditions to be attached to a given Tag based on its inner text. Note
    /// that only leaf nodes will have text associated with them (or more properly an XML element
    /// will only have text if it is a leaf node).
    /// 
    /// In other words, if you have <foo>1</foo> and want to match the number 1, you'd add
    /// &1 to the Foo parser I.e. new TagParser("Foo") & "1". You could then attach the child
    /// parser of "Foo" using the '/' operator. If the text condition was
    /// not met for "Foo" it would fail to match.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static TagParser<ValueT> operator &(TagParser<ValueT> p1, string p2) {
      if(p1 == null) {
        throw new Exception("Parameter p1 was null in TagParser / operator");
      }
      if(p2 == null) {
        throw new Exception("Parameter p2 was null in TagParser / operator");
      }
      // An empty condition could never match, because TryMatchTextCondition rejects blank text
      // before comparing.
      if(p2.Length < 1) {
        throw new Exception("TagParser.operator& param 2 not allow to be empty.");
      }
      if(p1.m_content != null) {
        throw new Exception("TagParser.operator& parameter p1 already has content to match.");
      }
      // Unlike '/', '&' leaves p1 unchanged. It returns a new parser carrying p1's tag and a clone
      // of p1's child parser.
      return new TagParser<ValueT>(p1.m_tag, p2, p1.m_childParser);
    }

    /// <summary>
    /// Returns true if the node has no text condition OR matches a text condition.
    /// Returns false if the node has a text condition but does not match it.
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private bool TryMatchTextCondition(XmlNode node) {
      // Without a text condition, every node passes.
      if(m_content == null) {
        return true;
      }
      if(node == null) {
        return false;
      }
      // Some elements will have null inner text (e.g. <mroot></mroot>). Prior versions
      // of this method crashed here, because the other comparisons, string.Compare, etc...
      // also crashed.
      if(node.InnerText == null) {
        return false;
      }
      // Empty or whitespace-only text never satisfies a condition.
      if(node.InnerText.Trim().Length < 1) {
        return false;
      }
      // XmlNode.InnerText concatenates the text of all descendants, and only that text is trimmed,
      // not m_content. The comparison is ordinal: <mn> 1 </mn> matches "1" but not " 1" or a
      // differently cased string.
      return string.Compare(m_content, node.InnerText.Trim(), StringComparison.Ordinal) == 0;
    }
  }

  /// <summary>
  /// Matches any tag and yields a value of type ValueT, ignoring the content of the op
  /// (probably means we want to write an overload that this matches theTag&lt;Value&gt;
  /// but fails as a match if the node is an op, since this is not designed to provide any
  /// semblance of a capturing grammar used as a validator).
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class UnknownTagParser<ValueT>: ParserBase<UnknownTagParser<ValueT>, ValueT>
  where ValueT: class, IAddChildren<ValueT>, new() {
    private Parser<ValueT> m_childParser;

    public UnknownTagParser() {
    }

    /// <summary>
    /// Tolerates null because Clone passes m_childParser, which stays null until '/' sets it.
    /// </summary>
    private UnknownTagParser(Parser<ValueT> parser) {
      if(parser == null) {
        return;
      }
      m_childParser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new UnknownTagParser<ValueT>(m_childParser);
    }

    /// <summary>
    /// Same steps as TagParser.Match but without the name and text checks, so a node of any type
    /// matches, including text and comment nodes.
    /// </summary>
    public override bool Match(ref XmlNodeListIterator it) {
      if(!it) {
        return false;
      }
      XmlNode node = it;
      // If there is no child parser, then this parser must just be matching that
      // a tag/node exists with the supplied name. On that basis, consume the
      // node and move on.
      if(m_childParser == null) {
        ++it;
        return true;
      }

      // The is slightly awkward because the m_childParser may want to match a b c d,
      // and those elements may be inside this parser's tag (i.e. <this parser node>
      // a b c d <this parser node>). If that is the case, we want to use explode
      // it's child nodes, (which may return the root node given no child nodes exist).
      // It might make sense to call it's child nodes method ALWAYS, since that method
      // may in fact just return the root node again... but my initial design
      // calls for it only to automatically deal with this being a leaf.
      if(!node.HasChildNodes) {
        // Leaf case: the child parser sees empty input, as in TagParser.
        XmlNodeListIterator singleNodeList = new XmlNodeListIterator();
        if(!m_childParser.Match(ref singleNodeList)) {
          return false;
        }
        Propigate(m_childParser);
        ++it;
        return true;
      }

      // Otherwise the normal case (which should be the working case most of the
      // time) is to make this node's children explode into a node list that
      // the child parser can use to match, and if it is able to, consume
      // this node and move on.
      XmlNodeListIterator it2 = node.ChildNodes;
      if(!m_childParser.Match(ref it2)) {
        return false;
      }
      Propigate(m_childParser);
      ++it;
      return true;
    }

    /// <summary>
    /// This slightly awkward syntax allows child parsers to be attached to a
    /// Tag parser so the Tag parser attempts to match a node with the right
    /// tag and then explodes that node's child nodes and attempts to match the
    /// child parser with that node list.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static UnknownTagParser<ValueT> operator /(UnknownTagParser<ValueT> p1, Parser<ValueT> p2) {
      if(p1 == null) {
        throw new Exception("Parameter p1 was null in TagParser / operator");
      }
      if(p2 == null) {
        throw new Exception("Parameter p2 was null in TagParser / operator");
      }
      if(p1.m_childParser != null) {
        throw new Exception("TagParser / operator: a child parser was already set.");
      }
      p1.m_childParser = p2.Clone();
      return p1;
    }
  }

  /// <summary>
  /// The '|' operator implements this method. It should work as follows:
  ///   To match p1 | p2, it first tries to match p1, and if it succeeds it
  ///   takes the object returned by the sub-parser and propigates it to the
  ///   rest of the tree. If it fails, it tries to match p2 and if p2 succeeds
  ///   it propigates the result object to the rest of the parse tree. If either
  ///   p1 or p2 succeed, the match succeeded as well. If neither p1 or p2 succeed,
  ///   the match fails. If both p1 and p2 succeed, p1 takes precedence (this is
  ///   not really defined -- in this framework you really can't match two different
  ///   things at once anyways).
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class OrParser<ValueT>: ParserBase<OrParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_A;
    private readonly Parser<ValueT> m_B;

    public OrParser(Parser<ValueT> a, Parser<ValueT> b) {
      if(a == null) {
        throw new Exception("The A parameter to the OrParserConstructor was null.");
      }
      if(b == null) {
        throw new Exception("The B parameter to the OrParserConstructor was null.");
      }
      m_A = a.Clone();
      m_B = b.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new OrParser<ValueT>(m_A, m_B);
    }

    /// <summary>
    /// Ordered choice: B is tried only when A fails. Both run through the copying Match helper, so
    /// a failed A leaves the iterator where B starts. When both could match, A's result wins.
    /// </summary>
    public override bool Match(ref XmlNodeListIterator it) {
      if(Match(ref it, m_A)) {
        // value becomes a copy of the winning branch's list.
        Propigate(m_A);
        return true;
      }
      if(Match(ref it, m_B)) {
        Propigate(m_B);
        return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Plus is a syntactic sugar for: One | OneMore, i.e. plus then is a unary
  /// operator--you supply the expression you want to be matched wrapped in
  /// the plus operator and it matches one or more of those expressions.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class PlusParser<ValueT>: ParserBase<PlusParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;

    public PlusParser(Parser<ValueT> parser) {
      if(parser == null) {
        throw new Exception("Null passed to PlusParser constructor.");
      }
      m_parser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new PlusParser<ValueT>(m_parser);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      bool matched = false;
      List<ValueT> o = null;
      // The loop stops at end of input or at the first failed repetition. Each repetition has to
      // consume at least one node; a success without progress repeats at the same position for as
      // long as input remains.
      while(it) {
        if(!Match(ref it, m_parser)) {
          break;
        }
        // Results of all repetitions are concatenated in order, so three matches yielding one
        // object each give a three-element value.
        Propigate(ref o, m_parser);
        matched = true;
      }
      if(matched) {
        value = o;
      }
      else {
        // With no match the value is reset, so a result from an earlier call does not survive.
        value = null;
      }
      return matched;
    }
  }

  /// <summary>
  /// The behavior of this parser type is to match the parser supplied as p1,
  /// but to fail if the parser supplied as p2 matches instead. This is almost like
  /// a shortcut to the operator combination: p1 & !p2, only that it doesn't fail if
  /// p1 matches, it is just capable of telling if p1 matches or not without additionally
  /// failing if p1 can be matched.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class MinusParser<ValueT>: ParserBase<MinusParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_A;
    private readonly Parser<ValueT> m_B;

    public MinusParser(Parser<ValueT> a, Parser<ValueT> b) {
      if(a == null) {
        throw new Exception("The A parameter to the MinusParser constructor was null.");
      }
      if(b == null) {
        throw new Exception("The B parameter to the MinusParser constructor was null.");
      }
      m_A = a.Clone();
      m_B = b.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new MinusParser<ValueT>(m_A, m_B);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // we actually don't want to consume a node, since this parser is just "testing"
      // to see if A would match as long as B does not match.
      XmlNodeListIterator matchIt = new XmlNodeListIterator(it);
      // A and B each start from their own copy of the same position, so B is checked at the start
      // of A's match, not after it. For example, an UnknownTagParser minus a TagParser for "mo"
      // matches any single node except an mo element.
      if(!m_A.Match(ref matchIt)) {
        return false;
      }
      XmlNodeListIterator failIt = new XmlNodeListIterator(it);
      if(m_B.Match(ref failIt)) {
        return false;
      }
      Propigate(m_A);
      // The caller's iterator takes A's advanced copy only after B has been ruled out.
      it = matchIt;
      return true;
    }
  }

  /// <summary>
  /// Optional parsers still have a value--the value returned by sub-parsers they
  /// contain, but even if that parser has a null value or cannot match, an
  /// optional parser returns a valid match with value == null. In other words,
  /// if something like string sooq = " hai " parses to a n expression s ooq that
  /// should match the expression op 'id'*, the match would succeed with value
  /// null.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class OptionalParser<ValueT>: ParserBase<OptionalParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;

    public OptionalParser(Parser<ValueT> parser) {
      if(parser == null) {
        throw new Exception("Null passed to OptionalParser constructor.");
      }
      m_parser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new OptionalParser<ValueT>(m_parser);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // Cleared first, so a failed inner match yields null rather than a result from an earlier
      // call.
      value = null;
      if(!it) {
        // Empty input is a successful match with nothing consumed.
        return true;
      }
      // Normally it does not make sense for children of parsers to advance the
      // node pointer, but in the case of ()* links which represent optional
      // multiple nodes, it makes sense for us to go ahead and advance the
      // pointer because we know the inner parser represents matching nodes
      // we don't want (unless these nodes are encapsulated by a sub-parse
      // and a ParserPropigater).
      if(Match(ref it, m_parser)) {
        Propigate(m_parser);
      }
      // Always succeeds. Input is consumed only when the inner parser matched.
      return true;
    }
  }

  /// <summary>
  /// The not operator implements a negation method -- it is like negating
  /// logical expressions, this method takes a logical expression
  /// (i.e. the parser) and negates it -- it will succeed if the parser fails. It
  /// will fail if the Parser matches the node. An important quirk to realize with
  /// this operator is that once you must be able to advance the input if you are
  /// using this parser as a sub-parser, so make sure you don't try to match against
  /// a null iterator.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class NotParser<ValueT>: ParserBase<NotParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;

    public NotParser(Parser<ValueT> parser) {
      if(parser == null) {
        throw new Exception("Null passed to OptionalParser constructor.");
      }
      m_parser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new NotParser<ValueT>(m_parser);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      value = null;
      // By definition, a Not parser is also not eol capable (in other words,
      // by definition a not parser must be able to match the strlen+1'th iteration,
      // so it will never match a NULL string. In addition, the algorithm
      // requires advancing forward an element when a Not parser is used, so matching
      // a null iterator would cause the iterator to advance past the start. Getting around
      // these restrictions is tricky. If you really just want to match a node
      // or another parser without advancing, I would recommend using a KleeneParser
      // (i.e. !p1 and !!p1 are both bad, whereas ~p1 or p1 | ~p1 might be okay depending
      // on your input and what you are trying to accomplish).
      if(!it) {
        // At end of input there is no node to consume, so !p fails there regardless of p.
        return false;
      }

      // so so long as we successfully parse nothing, we succeed.
      m_parser.value = null;
      // The copying helper leaves 'it' in place when p fails, so the node skipped below is the one
      // p was tried on.
      if(Match(ref it, m_parser)) {
        return false;
      }

      // The point of using the not parser is that we will consume
      // any node matched for the negation of given regex to succeed.
      ++it;

      Propigate(m_parser);
      return true;
    }
  }

  /// <summary>
  /// The tilde operator is short-hand for the KleeneParser class. You should
  /// really read about Kleene star expressions to get a flavor for what this
  /// parser accomplished, but it is basically a lambda function which matches
  /// an expression zero or more times.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class KleeneParser<ValueT>: ParserBase<KleeneParser<ValueT>, ValueT> where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;

    public KleeneParser(Parser<ValueT> parser) {
      if(parser == null) {
        throw new Exception("Null passed to KleeneParser constructor.");
      }
      m_parser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new KleeneParser<ValueT>(m_parser);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      List<ValueT> o = null;
      // The Kleene parser does not have a failture condition, so always return
      // true unless a specific match fails.
      while(it) {
        // Same loop as PlusParser: each repetition has to consume input, or the loop makes no
        // progress.
        if(!Match(ref it, m_parser)) {
          break;
        }
        Propigate(ref o, m_parser);
      }
      if(o != null) {
        value = o;
      }
      else {
        value = null;
      }
      // Zero repetitions count as success with value null, including on empty input.
      return true;
    }
  }

  /// <summary>
  /// This parser is the parser that implements the sequentialness of a given
  /// logical expression, i.e. p1 and p2 where it must first match p1 and then
  /// it must match p2. Chaining a couple of these guys together is how the '>'
  /// operator works -- first you have to be parsed by parser A, then B, the C, etc...
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class SequenceParser<ValueT>: ParserBase<SequenceParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_A;
    private readonly Parser<ValueT> m_B;

    public SequenceParser(Parser<ValueT> a, Parser<ValueT> b) {
      if(a == null) {
        throw new Exception("The A parameter to the SequenceParser constructor was null.");
      }
      if(b == null) {
        throw new Exception("The B parameter to the SequenceParser constructor was null.");
      }
      m_A = a.Clone();
      m_B = b.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new SequenceParser<ValueT>(m_A, m_B);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // Both parts run on one copy, and B starts where A stopped. The caller's iterator advances
      // only if both match.
      XmlNodeListIterator cpy = new XmlNodeListIterator(it);
      if(!Match(ref cpy, m_A)) {
        return false;
      }
      List<ValueT> o = null;
      // o collects A's objects before B runs, so the result is A's followed by B's. For example,
      // [x] and [y, z] give [x, y, z].
      Propigate(ref o, m_A);
      if(!Match(ref cpy, m_B)) {
        // If B fails after A matched, the caller's iterator stays where it was.
        return false;
      }
      Propigate(ref o, m_B);
      value = o;
      it = cpy;
      return true;
    }
  }

  /// <summary>
  /// This type of parser wraps another parser and calls the supplied actions
  /// if the wrapped parser succeeds. It can be used to immediately do actions
  /// after certain parses and it can also be used to modify the object returned
  /// by a sub-parser in some way, such as adding children, etc...
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class ActionParser<ValueT>: ParserBase<ActionParser<ValueT>, ValueT> where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;
    private List<ActionDelegate> m_actions = new List<ActionDelegate>();

    public ActionParser(Parser<ValueT> parser, params ActionDelegate[] actions) {
      if(parser == null) {
        throw new Exception("Null passed to ActionParser constructor.");
      }
      m_parser = parser.Clone();
      // Actions are stored in the order given and run in that order.
      m_actions.AddRange(actions);
    }

    public override Parser<ValueT> Clone() {
      // The clone gets its own list holding the same delegates.
      return new ActionParser<ValueT>(m_parser, m_actions.ToArray());
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // This is somewhat awkward: have to worry about null iterators before
      // calling the DoAction method. Unfortunately we can't just pass a
      // null to the DoAction method because we need to know what XML node
      // we consumed to call the action. This is really a bottom-up parser
      // by necessity and I think design, so there's no way around it I
      // don't think.
      if(!it) {
        // With no node left there is nothing to pass to the actions, so the inner parser's result
        // is returned and no action runs.
        return m_parser.Match(ref it);
      }

      // Captured before matching because a successful match advances 'it'. Actions receive the
      // first node of the match, not the node after it.
      XmlNode node = it;
      if(!m_parser.Match(ref it)) {
        return false;
      }
      // Actions work on a fresh list, which is null when the inner parser produced nothing. An
      // action may create, replace or edit the list through ref, and whatever it leaves becomes
      // this parser's value.
      List<ValueT> temp = null;
      Propigate(ref temp, m_parser);
      DoAction(node, ref temp);
      value = temp;
      return true;
    }

    private void DoAction(XmlNode node, ref List<ValueT> source) {
      // At a minimum, the actions added should be capable of being invoked on nodes
      // that had XmlNodeType.Element type. Invoking an action on other element types
      // would be wrong.
      if(node == null) {
        throw new Exception("Expected valid node in ParserOperators.DoAction.");
      }
      if(m_actions.Count < 1) {
        return;
      }
      // Each action sees the list as the previous action left it.
      foreach(ActionDelegate action in m_actions) {
        action(node, ref source);
      }
    }
  }

  /// <summary>
  /// This parser will return a successful match if there are no nodes in the input.
  /// It basically makes sure the parse stuck takes all of the input. If it tries to match
  /// a non-null node iterator, the parse will fail.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class EndOfInputParser<ValueT>: ParserBase<EndOfInputParser<ValueT>, ValueT>
  where ValueT: class, new() {
    public override Parser<ValueT> Clone() {
      return new EndOfInputParser<ValueT>();
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // Succeeds only when no node remains, and consumes nothing. Placed last in a child grammar,
      // it makes a tag require that all of its children were consumed.
      return !it;
    }
  }

  /// <summary>
  /// PLEASE NOTE: Implicit casts and using templates do not work well
  /// because C# can  not correctly deduce what overload you want to use if you
  /// pass the raw value to a method. In order to use the match method successfully
  /// you must pass a parser that is explicitly instantiated, i.e.:
  /// 
  /// new TestMatchParser&gt;Function&lt;(new TagParser&gt;Function&lt;("name"))
  /// 
  /// Would match against a name tag/node, but we already have a class
  /// called EndOfInputParser that more efficiently matches the other
  /// cases.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class TestMatchParser<ValueT>: ParserBase<TestMatchParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly Parser<ValueT> m_parser;

    public TestMatchParser(Parser<ValueT> parser) {
      if(parser == null) {
        throw new Exception("Null passed to TestMatchParser constructor.");
      }
      m_parser = parser.Clone();
    }

    public override Parser<ValueT> Clone() {
      return new TestMatchParser<ValueT>(m_parser);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      XmlNodeListIterator cpy = new XmlNodeListIterator(it);
      // Lookahead: the inner parser runs on a copy, so the caller's iterator never moves. No value
      // is propagated to this parser.
      return m_parser.Match(ref cpy);
    }
  }

  /// <summary>
  /// This parser never fails and always matches.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class EpsilonParser<ValueT>: ParserBase<EpsilonParser<ValueT>, ValueT>
  where ValueT: class, new() {
    public EpsilonParser() {
    }

    public override Parser<ValueT> Clone() {
      return new EpsilonParser<ValueT>();
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // Succeeds without consuming anything, even on empty input. As the child of a leaf
      // TagParser, it lets the tag match.
      return true;
    }
  }

  /// <summary>
  /// This parser matches a single XmlNode given the supplied XmlNodeType.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class XMLNodeTypeParser<ValueT>: ParserBase<XMLNodeTypeParser<ValueT>, ValueT>
  where ValueT: class, new() {
    private readonly XmlNodeType m_nodeType;

    public XMLNodeTypeParser(XmlNodeType nodeType) {
      m_nodeType = nodeType;
    }

    public override Parser<ValueT> Clone() {
      return new XMLNodeTypeParser<ValueT>(m_nodeType);
    }

    public static implicit operator XMLNodeTypeParser<ValueT>(XmlNodeType type) {
      return new XMLNodeTypeParser<ValueT>(type);
    }

    public override bool Match(ref XmlNodeListIterator it) {
      if(!it) {
        return false;
      }
      // Only the node type is compared, so XmlNodeType.Text matches any text node whatever its
      // content. A match consumes one node.
      if(((XmlNode)it).NodeType != m_nodeType) {
        return false;
      }
      ++it;
      return true;
    }
  }

  /// <summary>
  /// ParserFunctions is part of a generic framework I wrote that allows parsers to be built
  /// from an XML snippet by providing a grammar. It somewhat mimics boost xpressive's domain
  /// specific language philosophy. Please see the Parser&lt;ValueT;&gt; class  for
  /// a little more information on the grammar feature.
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal static class ParserFunctions<ValueT> where ValueT: class, IAddChildren<ValueT>, new() {
    public static TestMatchParser<ValueT> Matches(Parser<ValueT> p) {
      return new TestMatchParser<ValueT>(p);
    }

    public static TestMatchParser<ValueT> Matches(string tagName) {
      // The explicit cast selects the string-to-TagParser conversion. The result is a lookahead
      // for a tag name that never consumes the node.
      return new TestMatchParser<ValueT>((TagParser<ValueT>)tagName);
    }
  }

  /// <summary>
  /// PLEASE NOTE: A rule is initially uninitialized--it represents one or more grammar rules
  /// that must be either predefined structures or structures calculated over a recursive
  /// grammar where you need to define the rule before you actually set that rule to use
  /// an actual expression. This class has syntax for doing just that and to do so only lazily
  /// (i.e. to dynamically allocate memory and set the expression that should be matched for
  /// the rule only when the rule is invoked, which can allow for parsing of potentially
  /// infinite expression sizes).
  /// </summary>
  /// <typeparam name="ValueT"></typeparam>
  internal class Rule<ValueT>: Parser<ValueT> where ValueT: class, new() {
    private Parser<ValueT> m_parser;

    public Rule() {
    }

    public override Parser<ValueT> Clone() {
      // Returns itself instead of a copy, so every expression holding the rule shares one object.
      // A rule can therefore appear inside its own definition and receive its body later through
      // '%'.
      return this;
    }

    /// <summary>
    /// r % expr sets the rule's body once, and a second assignment throws. Returning p1 lets the
    /// assignment sit inside a larger expression.
    /// </summary>
    public static Rule<ValueT> operator %(Rule<ValueT> p1, Parser<ValueT> p2) {
      if(p1 == null) {
        throw new Exception("Parameter p1 was null in Rule % operator");
      }
      if(p2 == null) {
        throw new Exception("Parameter p2 was null in Rule % operator");
      }

      if(p1.m_parser != null) {
        throw new Exception("Rule % operator: a subparser was already set.");
      }

      // The body is cloned, but any Rule inside it stays shared because Rule.Clone returns the
      // same object.
      p1.m_parser = p2.Clone();
      return p1;
    }

    /// <summary>
    /// Rule derives from Parser directly, not from ParserBase. The operators are therefore declared
    /// again here for expressions whose left operand is a Rule.
    /// </summary>
    public static KleeneParser<ValueT> operator ~(Rule<ValueT> r) {
      return new KleeneParser<ValueT>(r);
    }

    /// <summary>
    /// Parsers that are values cast to references by boost's xpressive
    /// allow a rule reference to be based and propigated up the parser tree.
    /// This method tries to mimic that with the unary form of the minus operator.
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public static OptionalParser<ValueT> operator -(Rule<ValueT> r) {
      return new OptionalParser<ValueT>(r);
    }

    public static MinusParser<ValueT> operator -(Rule<ValueT> p1, Parser<ValueT> p2) {
      return new MinusParser<ValueT>(p1, p2);
    }

    public static NotParser<ValueT> operator !(Rule<ValueT> r) {
      return new NotParser<ValueT>(r);
    }

    public static OrParser<ValueT> operator |(Rule<ValueT> p1, Parser<ValueT> p2) {
      return new OrParser<ValueT>(p1, p2);
    }

    public static SequenceParser<ValueT> operator >(Rule<ValueT> p1, Parser<ValueT> p2) {
      return new SequenceParser<ValueT>(p1, p2);
    }

    /// <summary>
    /// Declared only because C# requires '&lt;' alongside '&gt;'. It throws as soon as it is used.
    /// </summary>
    public static SequenceParser<ValueT> operator <(Rule<ValueT> p1, Parser<ValueT> p2) {
      throw new Exception("The '<' operator is not allowed.");
    }

    public ActionParser<ValueT> this[params ActionDelegate[] actions] {
      get {
        Debug.Assert(actions != null);
        return new ActionParser<ValueT>(this, actions);
      }
    }

    public override bool Match(ref XmlNodeListIterator it) {
      // A rule may be referenced before its body is set, so a missing body is only detected here,
      // at match time.
      if(m_parser == null) {
        throw new Exception("Rule.m_parser was not set.");
      }
      if(!m_parser.Match(ref it)) {
        return false;
      }
      Propigate(m_parser);
      return true;
    }

    /// <summary>
    /// Copy of the ParserBase helper, which Rule cannot reach because it does not derive from
    /// ParserBase. It keeps the same rule of null or non-empty lists.
    /// </summary>
    private static void Propigate(ref List<ValueT> target, List<ValueT> source) {
      if(source == null) {
        return;
      }
      Debug.Assert(source.Count > 0);
      if(target == null) {
        target = new List<ValueT>();
      }
      foreach(ValueT obj in source) {
        target.Add(obj);
      }
    }

    private void Propigate(Parser<ValueT> source) {
      List<ValueT> temp = null;
      Propigate(ref temp, source.value);
      value = temp;
    }
  }

  /// <summary>
  /// Wraps the Xml nodes used by a Xml snippet so a "reader" can be constructed that
  /// doesn't provide "nodes" per se, with these implementors providing only one
  /// XmlNode at a time. It is probably easier to deal with an XmlNodeList and a
  /// scope that has an index that is incremented once with whatever succeeds mentally
  /// than to explicitly track an index. This class is really flawed in that is basically
  /// an iterator but doesn't actually implement any "iterator concepts" has already
  /// written c++ BOOST iterators that do this. This class just represents an index
  /// and a list that tries to mimic a bidirectional iterator in c++ (except with the
  /// limitation that we are forced to use a "while(it)" instead of "it != null"
  /// conditional statement for completeness.
  /// </summary>
  internal class XmlNodeListIterator {
    private readonly XmlNodeList m_list;
    /// <summary>
    /// Starts at 0. The index may move past the end, which makes the iterator invalid rather than
    /// throwing.
    /// </summary>
    private int m_index;

    public XmlNodeListIterator(XmlNodeList list) {
      if(list == null) {
        // A null list gives an empty iterator: every validity test is false, so parsers see no
        // input.
        return;
      }
      m_list = list;
    }

    public XmlNodeListIterator(XmlNodeListIterator it) {
      if(it == null) {
        throw new Exception("Invalid iterator passed to XmlNodeList copy constructor.");
      }
      // The list is shared and the position is copied, so the copy moves independently of the
      // original.
      m_list = it.m_list;
      m_index = it.m_index;
    }

    /// <summary>
    /// Default constructor -- if the class wasn't created with a list it just
    /// maintains an unitialized internal m_list member. It is kind of a work about
    /// so we can have an empty node list (by not intializing the Iterator with
    /// any pointers and just setting the m_index member to zero.
    /// </summary>
    public XmlNodeListIterator() {
    }

    /// <summary>
    /// Lets node.ChildNodes be assigned directly to an iterator.
    /// </summary>
    public static implicit operator XmlNodeListIterator(XmlNodeList list) {
      return new XmlNodeListIterator(list);
    }

    public static XmlNodeListIterator operator ++(XmlNodeListIterator it) {
      // Mutates the object and returns the same instance, so every variable referring to it moves.
      // This is why matching works on copies.
      ++it.m_index;
      return it;
    }

    public static implicit operator XmlNode(XmlNodeListIterator it) {
      // Callers test validity before converting. An out-of-range index throws instead of returning
      // null.
      if(it.m_index >= it.m_list.Count) {
        throw new Exception("Accessed XmlNodeListIterator beyond end of list.");
      }
      if(it.m_index < 0) {
        throw new Exception("Accessed XmlNodeListIterator before 0.");
      }
      return it.m_list[it.m_index];
    }

    /// <summary>
    /// operator true and operator false make 'while(it)' and 'if(it)' work. '!' needs its own
    /// overload, because C# does not derive it from operator false.
    /// </summary>
    public static bool operator true(XmlNodeListIterator it) {
      return IsValid(it);
    }

    public static bool operator false(XmlNodeListIterator it) {
      return !IsValid(it);
    }

    public static bool operator !(XmlNodeListIterator it) {
      return !IsValid(it);
    }

    private static bool IsValid(XmlNodeListIterator it) {
      // A null iterator, a missing list and an index outside [0, Count) all count as end of input.
      return it != null && it.m_list != null && it.m_index < it.m_list.Count && it.m_index >= 0;
    }
  }
}
