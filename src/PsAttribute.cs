using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	#region Delegates
	public delegate void AttributeEventHandler(object sender, AttributeEventArgs e);
	#endregion

	#region Structures
	public struct PsAttribute
	{
		public string              Key;
		public int                 AttributeId;
		public string              ValueResourceIdPrefix;
		public float               Resolution;
		public string              Unit;
		public Signal              SignalType;
		public TypeCode            DataType;
		public PsAttributeAddress  VirtualAddress;
		public string              Rule;
		public bool                TuningEnabled;
		public bool                Enabled;
		public int                 SingletonIndex;
	}

	public struct AttributeRuleSymbol
	{
		public string Name;
		public string Key;
		public string Value;
	}

	public struct AttributeRule
	{
		public string          Name;
		public LogicExpression LogicExpression;
	}
	#endregion

	#region Enumerations

	/// <summary>
	/// Defines whether the data is discrete or continous
	/// </summary>
	public enum Signal
	{
		Discrete   = 0,
		Continous  = 1
	}

	/// <summary>
	/// Defines the byte order in the SID protocol
	/// </summary>
	public enum SidByteOrder
	{
		BigEndian    = 0,
		LittleEndian = 1
	}

	/// <summary>
	/// Defines the binary operator used in a logic data operation
	/// </summary>
	enum LogicDataOp
	{
		Or  = 0,
		And = 1
	}
	#endregion
}
