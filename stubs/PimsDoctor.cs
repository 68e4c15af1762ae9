// Stand-in for the maker's Belnelia.SupplyChain.PIMS.PimsDoctor library: the model and node
// types that src/ reads, written from their callers.
namespace Belnelia.SupplyChain.PIMS.PimsDoctor
{
    /// <summary>
    /// Model type ids as the results database stores them (ModelTypeID).
    /// </summary>
    public enum RefineryType : short
    {
        SingleCase = 0,
        MultiCase = 1,
        SingleCaseRefining = 2,
        MultiCaseRefining = 3
    }

    /// <summary>
    /// Node kinds; the model kinds carry the HasPeriod and HasDepot flags that tell a
    /// multi-period and a multi-plant model.
    /// </summary>
    [System.Flags]
    public enum NodeType
    {
        Unassigned = 0,
        HasPeriod = 0x100,
        HasDepot = 0x200,
        SingleCase = 0x1,
        MultiCase = 0x2 | HasPeriod,
        SingleCaseRefining = 0x4 | HasDepot,
        MultiCaseRefining = 0x8 | HasPeriod | HasDepot,
        Depot = 0x10
    }

    public struct Node
    {
        public string Description;
        public NodeType Type;
    }

    public struct Period
    {
        public string Description;
        public string Tag;
    }
}
