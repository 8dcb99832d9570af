/// <summary>
/// Called by AIPerception when it discovers a node.
/// </summary>
public delegate void NodeMemDelegate(NodeMemory mem);
