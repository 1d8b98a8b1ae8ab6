// Stand-in for the application framework (Calnolin.Logic): how the conditions of several parts make one.
namespace Calnolin.Logic
{
    public enum LogicalOperator
    {
        AND,
        OR
    }
}
