/*
 * Describes one model or depot node by id, name and node type, and maps a stored model type code
 * to a NodeType.
 */
using System;

using Belnelia.SupplyChain.PIMS.PimsDoctor;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    class PimsNode
    {
        public int NodeId { get; set; }
        public string NodeName { get; set; }
        public NodeType Type { get; set;}

        public PimsNode(int id, string name, NodeType type)
        {
            this.NodeId = id;
            this.NodeName = name;
            this.Type = type;
        }

        public PimsNode()
        {

        }

        public static NodeType ToNodeType(short nodeID)
        {
            // The short code is compared with RefineryType values cast to int; any code outside
            // the four listed yields NodeType.Unassigned rather than an exception.
            switch(nodeID)
            {
                case (int)RefineryType.SingleCase:
                    return NodeType.SingleCase;
                case (int)RefineryType.MultiCase:
                    return NodeType.MultiCase;
                case (int)RefineryType.SingleCaseRefining:
                    return NodeType.SingleCaseRefining;
                case (int)RefineryType.MultiCaseRefining:
                    return NodeType.MultiCaseRefining;
                default:
                    return NodeType.Unassigned;
            }
        }
    }
}
