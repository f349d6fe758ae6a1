/*
 * Dispatches received packets to handler methods found by reflection. Constructing a
 * MessageListener scans the listener's type for methods carrying ProtocolMethodAttribute, groups
 * them by command and orders them by sequence. It caches that table per type in
 * ReflectionMethodContainer and registers the listener with SessionManager. Binary packets go
 * through Invoke, which unpacks the body with PacketHelper.ToPacket, and JSON goes through
 * HttpInvoke, which parses it with JsonUtility. Both call the handler on the listener and log
 * exceptions rather than rethrow them, and Finalization removes the listener from SessionManager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NetworkCommon
{
	public class Authenticator : IMessageListener
	{
		/// <summary>
		/// Left as default DateTime, which is DateTime.MinValue, until assigned; StandbyTime reads
		/// it.
		/// </summary>
		public DateTime _Standby = new DateTime();

		public DateTime StandbyTime
		{
			get { return _Standby; }
		}

		private DateTime CheckTime
		{
			get;
			set;
		}

		public MessageListener Listener
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// 클래스 내부의 메소드 정보를 분석, 캐싱
	/// </summary>
	public class ReflectionMethodContainer : Singleton<ReflectionMethodContainer>
	{
		/// <summary>
		/// Handler tables keyed by listener type; every later listener of a cached type shares the
		/// stored table.
		/// </summary>
		private Dictionary<Type, Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>>>	m_StaticForms = new Dictionary<Type, Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>>>();

		private ReflectionMethodContainer() { }

		public void AddMethodsForm(Type type, Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>> methods)
		{
			// The first table stored for a type is kept, and later ones are ignored.
			if (m_StaticForms.ContainsKey(type))
				return;

			m_StaticForms.Add(type, methods);
		}

		public bool GetMethodsForm(Type type, out Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>> methods)
		{
			return m_StaticForms.TryGetValue(type, out methods);
		}
	}

	/// <summary>
	/// 리스너, 패킷 수신 담당
	/// </summary>
	public class MessageListener
	{
		/// <summary>
		/// Command to handlers in sequence order; this may be the shared cached table, so only
		/// _GenerateMethodForm adds to it.
		/// </summary>
		private Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>>	_Methods;
		private IMessageListener												_Listener;

		/// <summary>
		/// Body and header of the packet being handled, set before each handler call so handlers
		/// can read HeaderBody and HeaderLayer.
		/// </summary>
		public byte[]								_Body;
		private List<object>				_Arguments	= new List<object>();
		public PacketHeader				_Header		= new PacketHeader();
		public HttpPacketHeader		_HttpHeader = new HttpPacketHeader();
		public string _JsonText = string.Empty;

		public MessageListener(IMessageListener listener)
		{
			Initialize(listener);
		}

		public IMessageListener Listener
		{
			get { return _Listener; }
		}

		public ePackableLayer HeaderLayer
		{
			get { return (ePackableLayer)_Header.Layer; }
		}

		public byte[] HeaderBody
		{
			get { return _Body; }
		}

		public bool GetMethodList(short cmd, out SortedDictionary<eMethodSequence, MethodForm> method)
		{
			return _Methods.TryGetValue(cmd, out method);
		}

		public Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>> GetMethods()
		{
			return _Methods;
		}

		/// <summary>
		/// Http Json Invoke
		/// </summary>
		public void HttpInvoke(MethodForm method, HttpPacketHeader header, string data)
		{
			_HttpHeader = header;
			_JsonText = data;

			try
			{
				ProtocolMethodAttribute _ProtocolMethod = null;
				MethodParameterAttribute _MethodParam = null;

				// 메소드 어트리뷰트 정보 받아오기
				var attribs = method.Method.GetCustomAttributes(typeof(ICheekyAttribute), true) ;
				// The first MethodParameterAttribute and the first ProtocolMethodAttribute found
				// are kept.
				foreach (var value in attribs)
				{
					if (_MethodParam == null)
					{
						_MethodParam = value as MethodParameterAttribute;
					}

					if (_ProtocolMethod == null)
					{
						_ProtocolMethod = value as ProtocolMethodAttribute;
					}
				}

				Debug.LogWarning(string.Format("HttpInvoke [Cmd:{2}][{1}][{0}]", method.Method.ToString(), _Listener.ToString(), (eCommand)header.Cmd));
				// NULL 이거나 인수가 있는 케이스 처리
				if((_MethodParam == null || (_MethodParam != null && _MethodParam.ArgumentType == ePackableArgumentType.Parameter)) && method.ParamTypes.Length > 0)
				{
					// Json Text 파라미터 처리
					object __Result = JsonUtility.FromJson(data, method.ParamTypes[0]);
					// Only the first parameter receives data, parsed from the whole JSON text; a
					// method whose ArgumentType is not Parameter, or that takes no parameters, is
					// called with no arguments.
					method.Method.Invoke(_Listener, new object[]{ __Result });
				}
				else
				{
					method.Method.Invoke(_Listener, null);
				}
			}
			catch (TargetInvocationException _TargetException)
			{
                // TargetInvocationException wraps what the handler itself threw, so its inner
                // exception is logged.
                Debug.LogError("cmd :" + (eCommand)header.Cmd + "\n" + _TargetException.InnerException.ToString());
			}
			catch (Exception _Exception)
			{
                Debug.LogError("cmd :" + (eCommand)header.Cmd + "\n" + _Exception.ToString());
			}
		}

		/// <summary>
		/// Cmd 별 메소드 실행처리
		/// </summary>
		public void Invoke(MethodForm method, PacketHeader header, byte[] data)
		{
			_Header = header;
			_Body = data;

			try
			{
				ProtocolMethodAttribute _ProtocolMethod = null;
				MethodParameterAttribute _MethodParam = null;

				// 메소드 어트리뷰트 정보 받아오기
				var attribs = method.Method.GetCustomAttributes(typeof(ICheekyAttribute), true);
				foreach (var value in attribs)
				{
					if (_MethodParam == null)
					{
						_MethodParam = value as MethodParameterAttribute;
					}

					if (_ProtocolMethod == null)
					{
						_ProtocolMethod = value as ProtocolMethodAttribute;
					}
				}

				// With no MethodParameterAttribute or ArgumentType Parameter, the body is unpacked
				// into one object per parameter type using header.Size.
				if (_MethodParam == null || (_MethodParam != null && _MethodParam.ArgumentType == ePackableArgumentType.Parameter))
				{
					object[] _MethodArguments = PacketHelper.ToPacket(method.ParamTypes, data, header.Size);
					method.Method.Invoke(_Listener, _MethodArguments);
				}
				else
				{
					method.Method.Invoke(_Listener, null);
				}
			}
			catch (TargetInvocationException _TargetException)
			{
                Debug.LogError("cmd :" + (eCommand)header.Cmd + "  size : " + header.Size + "\n" + _TargetException.InnerException.ToString());
            }
			catch (Exception _Exception)
			{
                Debug.LogError("cmd :" + (eCommand)header.Cmd + "  size : " + header.Size + "\n" + _Exception.ToString());
            }
		}

		/// <summary>
		/// Cmd 별 메소드 실행처리
		/// </summary>

		public bool Invoke(PacketHeader header, byte[] data)
		{
			// Runs every handler for header.Cmd in ascending sequence order and returns false only
			// when none is registered. One catch surrounds the loop, so a throwing handler skips
			// the later ones, and true is still returned.
			SortedDictionary<eMethodSequence, MethodForm> __MethodList = null;

			if (_Methods.TryGetValue(header.Cmd, out __MethodList) == false)
				return false;

			_Header = header;
			_Body = data;

			try
			{
				foreach (var value in __MethodList)
				{
					ProtocolMethodAttribute _ProtocolMethod = null;
					MethodParameterAttribute _MethodParam = null;

					// 메소드 어트리뷰트 정보 받아오기
					var attribs = value.Value.Method.GetCustomAttributes(typeof(ICheekyAttribute), true);
					foreach (var attrib in attribs)
					{
						if (_MethodParam == null)
						{
							_MethodParam = attrib as MethodParameterAttribute;
						}

						if (_ProtocolMethod == null)
						{
							_ProtocolMethod = attrib as ProtocolMethodAttribute;
						}
					}

					if (_MethodParam == null || (_MethodParam != null && _MethodParam.ArgumentType == ePackableArgumentType.Parameter))
					{
						object[] _MethodArguments = PacketHelper.ToPacket(value.Value.ParamTypes, data, header.Size);
						value.Value.Method.Invoke(_Listener, _MethodArguments);

					}else{

						value.Value.Method.Invoke(_Listener, null);
					}

				}
			}
			catch (Exception _Exception)
			{
				Debug.LogError("cmd :" + (eCommand)header.Cmd + "  size : " + header.Size + "\n" + _Exception.ToString());
			}

			return true;
		}

		private void Initialize(IMessageListener listener)
		{
			// A second call on the same instance keeps the first listener.
			if (_Listener != null)
			{
				Debug.LogWarning("if (m_Listener != null)");
				return;
			}

			_Listener = listener;

			// The handler table is built before the listener is added to SessionManager.
			_GenerateMethodForm(listener);

			Singleton<SessionManager>.Instance.AddListener(listener);
		}

		public void Finalization()
		{
			// Only unregisters; _Listener stays set.
			if (_Listener == null)
				return;

			Singleton<SessionManager>.Instance.RemoveListener(_Listener);
		}

		private void _GenerateMethodForm(IMessageListener listener)
		{
			Type __Type = listener.GetType();

			// On a cache hit _Methods becomes the stored table; on a miss TryGetValue sets it to
			// null, so a new table is built.
			if (Singleton<ReflectionMethodContainer>.Instance.GetMethodsForm(__Type, out _Methods))
				return;

			if (_Methods == null)
				_Methods = new Dictionary<int, SortedDictionary<eMethodSequence, MethodForm>>();

			SortedDictionary<eMethodSequence, MethodForm> __SpecifyKind;

			// Instance methods of any access are scanned; only those with ProtocolMethodAttribute
			// are kept.
			foreach (var methodInfo in __Type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				ProtocolMethodAttribute _ProtocolMethod = null;
				MethodParameterAttribute _MethodParam = null;

				// 메소드 어트리뷰트 정보 받아오기
				var attribs = methodInfo.GetCustomAttributes(typeof(ICheekyAttribute), true);
				foreach (var value in attribs)
				{
					if (_ProtocolMethod == null)
					{
						_ProtocolMethod = value as ProtocolMethodAttribute;
					}

					if (_MethodParam == null)
					{
						_MethodParam = value as MethodParameterAttribute;
					}
				}

				if (_ProtocolMethod == null)
					continue;

				List<Type> list = null;

				// Parameter types are recorded only when the body becomes arguments; otherwise the
				// form's ParamTypes stays null.
				if (_MethodParam == null || _MethodParam != null && _MethodParam.ArgumentType.Equals(ePackableArgumentType.Parameter))
				{
					list = new List<Type>();

					// 메소드 파라미터 정보 받아오기
					foreach (var value in methodInfo.GetParameters())
					{
						list.Add(value.ParameterType);
					}
				}

				if (this._Methods.TryGetValue(_ProtocolMethod.Command, out __SpecifyKind))
				{
					// A repeated command and sequence pair throws NotSupportedException, which
					// ends the scan before anything is cached.
					if (__SpecifyKind.ContainsKey(_ProtocolMethod.Sequence))
					{
						throw new NotSupportedException("Duplicated Method Sequence : " + _ProtocolMethod.Command + ", " + _ProtocolMethod.Sequence.ToString());
					}

					__SpecifyKind.Add(_ProtocolMethod.Sequence, new MethodForm(_ProtocolMethod.Command, methodInfo, (list != null ? list.ToArray() : null)));
				}
				else
				{
					__SpecifyKind = new SortedDictionary<eMethodSequence, MethodForm>();
					__SpecifyKind.Add(_ProtocolMethod.Sequence, new MethodForm(_ProtocolMethod.Command, methodInfo, (list != null ? list.ToArray() : null)));
					this._Methods.Add(_ProtocolMethod.Command, __SpecifyKind);
				}
			}

			// Cached only after every method has been scanned.
			Singleton<ReflectionMethodContainer>.Instance.AddMethodsForm(__Type, _Methods);
		}
	}

	/// <summary>
	/// Pairs a handler's MethodInfo with its command key and the parameter types used to unpack
	/// packet bodies; ParamTypes is null for handlers called without arguments.
	/// </summary>
	public class MethodForm
	{
		private int							_Key;
		private MethodInfo			_Method;
		private System.Type[]		_ParamTypes;

		public MethodForm(int key, MethodInfo method, System.Type[] paramTypes)
		{
			this._Key = key;
			this._Method = method;
			this._ParamTypes = paramTypes;
		}

		public MethodInfo Method
		{
			get { return _Method; }
		}

		public System.Type[] ParamTypes
		{
			get { return _ParamTypes; }
		}

		public int Key
		{
			get { return _Key; }
		}
	}
}
