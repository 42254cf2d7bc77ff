/*
 * Declares delegates that build alignment and fence parsers, plus interfaces for cloning parsers
 * and adding children.
 */
namespace MathServer
{
    internal delegate OrParser<Element> AlignmentDelegate(Parser<Element> p);

    internal delegate SequenceParser<Element> FenceGrammarDelegate(OrParser<Element> leftFence, OrParser<Element> rightFence);

    public interface IParserCloneable<T>
    {
        T Clone();
    }

    internal interface IAddChildren<ValueT>
    {
        void AddChild(ValueT child);
    }
}
