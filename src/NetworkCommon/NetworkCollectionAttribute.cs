/*
 * Attributes that tag listener methods and packable types for the network layer.
 * ProtocolMethodAttribute and MethodParameterAttribute implement ICheekyAttribute, which
 * MessageListener looks up to bind a method to a command. MessageListener also uses them to decide
 * whether a packet body becomes the method's arguments. The three layer attributes each report one
 * fixed ePackableLayer.
 */
using System;

namespace NetworkCommon
{
	[AttributeUsageAttribute(AttributeTargets.Method)]
	public class ProtocolMethodAttribute : Attribute, ICheekyAttribute
	{
		public ProtocolMethodAttribute(object command, eMethodSequence sequence = eMethodSequence.First)
		{
			// The boxed value must be a short or an enum backed by short; anything else makes the
			// unboxing throw InvalidCastException.
			Command = (short)command;

			// Orders handlers that share a command; a repeated command and sequence pair is
			// rejected when the listener type is scanned.
			Sequence = sequence;
		}

		public short Command
		{
			get;
			private set;
		}

		public eMethodSequence Sequence
		{
			get;
			private set;
		}
	}

	[AttributeUsageAttribute(AttributeTargets.Method)]
	public class MethodParameterAttribute : Attribute, ICheekyAttribute
	{
		public MethodParameterAttribute(ePackableArgumentType type)
		{
			ArgumentType = type;
		}

		public ePackableArgumentType ArgumentType
		{
			get;
			private set;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
	public class IsDefaultLayerAttribute : Attribute, IPackableLayer
	{
		public IsDefaultLayerAttribute()
		{
		}

		public ePackableLayer Layer
		{
			get
			{
				return ePackableLayer.Default;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
	public class IsSimpleLayerAttribute : Attribute, IPackableLayer
	{
		public IsSimpleLayerAttribute()
		{
		}

		public ePackableLayer Layer
		{
			get
			{
				return ePackableLayer.Simple;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
	public class IsDetailLayerAttribute : Attribute, IPackableLayer
	{
		public IsDetailLayerAttribute() { }

		public ePackableLayer Layer
		{
			get { return ePackableLayer.Detail; }
		}
	}

	public class NoEncodePacket : Attribute
	{
		public NoEncodePacket(){}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class EncodePacketFunc : Attribute
	{
		public EncodePacketFunc() {}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class DecodePacketFunc : Attribute
	{
		public DecodePacketFunc() { }
	}

}
