/*
 * Wraps one reflected web service method so that an incoming call can be run. Raw argument values
 * keyed by parameter name are first converted to each parameter's declared type, and entity
 * parameters are built through a database session. Every declared parameter is then checked for
 * presence and validated, and the method is invoked between optional interceptor hooks. Parameter
 * metadata is built lazily on first use and reused by later calls. Session and login requirements
 * come from the method attribute and the owning service.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using Galbenia.Web.Script;
using Galbenia.Web.ORM;
using Galbenia.Web.Script.Web;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Ajax
{
	internal class WebServiceMethodData
	{
		private MethodInfo _methodInfo;
		private WebMethodAttribute _webMethodAttribute;
		private string _methodName;
		/// <summary>
		/// Keyed by parameter name; null until EnsureParameters first fills it.
		/// </summary>
		private Dictionary<string, WebServiceParameterData> _parameterData;
		private WebServiceData _owner;
		
		internal WebServiceData Owner
		{
			get { return (_owner); }
		}

		internal WebServiceMethodData(WebServiceData owner, MethodInfo methodInfo, WebMethodAttribute ajaxMethodAttribute)
		{
			_owner = owner;
			_methodInfo = methodInfo;
			_webMethodAttribute = ajaxMethodAttribute;
			_methodName = methodInfo.Name;
		}

		/// <summary>
		/// Builds the name-to-parameter map, giving each entry its zero-based position: for Foo(int
		/// a, string b), a gets 0 and b gets 1, which later picks its slot in the argument array.
		/// The map is filled in a local and assigned only when complete, so callers passing the
		/// unlocked null check never see a partial dictionary.
		/// </summary>
		private void EnsureParameters()
		{
			if (_parameterData != null)
				return;
			lock (this)
			{
				var parameterData = new Dictionary<string, WebServiceParameterData>();
				int methodIndex = 0;
				foreach (ParameterInfo paramInfo in _methodInfo.GetParameters())
				{
					parameterData[paramInfo.Name] = new WebServiceParameterData(paramInfo, methodIndex);
					methodIndex++;
				}
				_parameterData = parameterData;
			}
		}

		internal string MethodName
		{
			get { return _methodName; }
		}

		internal MethodInfo MethodInfo
		{
			get { return _methodInfo; }
		}

		internal IDictionary<string, WebServiceParameterData> ParameterDataDictionary
		{
			get { EnsureParameters(); return _parameterData; }
		}

		internal ICollection<WebServiceParameterData> ParameterDatas
		{
			get { return ParameterDataDictionary.Values; }
		}

		/// <summary>
		/// True when either the method attribute or the owning service enables session state.
		/// </summary>
		internal bool RequiresSession
		{
			get { return (_webMethodAttribute.EnableSession || _owner.EnableSession); }
		}

		internal bool ReadOnlySession
		{
			get { return _webMethodAttribute.ReadOnlySession; }
		}

		internal bool NeedLogin
		{
			get { return _webMethodAttribute.NeedLogin; }
		}

		internal bool IsStatic
		{
			get { return (_methodInfo.IsStatic); }
		}

		internal Type ReturnType
		{
			get
			{
				if (_methodInfo != null)
				{
					return (_methodInfo.ReturnType);
				}
				return null;
			}
		}

		/// <summary>
		/// Pass a negative elapsedMilliseconds to skip timing; otherwise it is overwritten with the
		/// measured time of the call.
		/// </summary>
		internal object CallMethodFromRawParams(object target, IDictionary<string, object> parameters, ref long elapsedMilliseconds)
		{
			// Convert from raw to strong-typed arguments
			parameters = StrongTypeParameters(parameters);
			return CallMethod(target, parameters, ref elapsedMilliseconds);
		}

		/// <summary>
		/// Arguments are placed by parameter index, not by dictionary order. A declared parameter
		/// with no entry aborts the call with InvalidOperationException before anything runs, while
		/// extra entries are ignored.
		/// </summary>
		private object CallMethod(object target, IDictionary<string, object> parameters, ref long elapsedMilliseconds)
		{
			EnsureParameters();

			// Call the Method via reflection with our parameter array
			object[] listOfParameters = new object[_parameterData.Count];
			object value;
			ParameterInfo parameterInfo;
			ValidationResults vResults;
			bool bl;
			foreach (WebServiceParameterData wspd in _parameterData.Values)// 检验参数合法性
			{
				parameterInfo = wspd.ParameterInfo;
				if (parameters.TryGetValue(parameterInfo.Name, out value))
				{
					listOfParameters[wspd.Index] = value;
					vResults = new ValidationResults();
					bl = false;
					// The out flag reports whether the parameter is subject to validation; when it
					// stays false the value is passed on unchecked.
					ValidationManager.Validate(parameterInfo, value, vResults, out bl);
					if (bl)
					{
						if (vResults.IsValid)// 基本验证通过，验证类对象内的属性
						{
							try
							{
								// Exceptions from property-level validation are rewrapped so that
								// the message names the failing parameter.
								ValidationManager.Validate(parameterInfo.ParameterType, value, parameterInfo.Name, vResults);
							}
							catch (System.Exception ex)
							{
								throw new System.Exception(string.Format("参数“{0}”验证失败，\n{1}", parameterInfo.Name, ex.Message));
							}
						}
						if (!vResults.IsValid)
						{
							throw new System.Exception(string.Format("参数“{0}”验证失败，\n{1}", parameterInfo.Name, vResults.ToString()));
						}
					}
				}
				else
				{
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Invalid web service call,'{0}' missing value for parameter: '{1}'.", _methodName, wspd.ParameterInfo.Name));
				}
			}

			// With elapsedMilliseconds at -1 no stopwatch is created and the value stays -1. The
			// timing covers the interceptor hooks as well as the invocation.
			Stopwatch watch = elapsedMilliseconds < 0 ? null : Stopwatch.StartNew();
			try
			{
				if (Settings.MethodIntercept != null) Settings.MethodIntercept.MethodIntercept(target, _methodInfo, listOfParameters);
				var result = _methodInfo.Invoke(target, listOfParameters);
				if (Settings.MethodResultIntercept != null) Settings.MethodResultIntercept.MethodResultIntercept(target, _methodInfo, listOfParameters, result);
				return result;
			}
			catch (Exception e)
			{
				// The exception hook sees the same argument array, and the exception is then
				// thrown again to the caller.
				if (Settings.MethodException != null) Settings.MethodException(target, _methodInfo, listOfParameters, e);
				throw e;
			}
			finally
			{
				// Runs on success and failure, so the caller gets the elapsed time even when the
				// call threw.
				if (watch != null) elapsedMilliseconds = watch.ElapsedMilliseconds;
			}
		}

		// Convenience for converting raw arguments into strong-typed arguments
		// ie- object[] to int[]
		private IDictionary<string, object> StrongTypeParameters(IDictionary<string, object> rawParams)
		{
			if (ParameterDataDictionary == null)
			{
				throw new ArgumentNullException("rawParams");
			}
			IDictionary<string, WebServiceParameterData> parameterDictionary = ParameterDataDictionary;
			IDictionary<string, object> result = new Dictionary<string, object>(rawParams.Count);

			DbSession session = null;
			foreach (KeyValuePair<string, object> kvp in rawParams)
			{
				string parameterName = kvp.Key;
				if (parameterDictionary.ContainsKey(parameterName))
				{
					Type paramType = parameterDictionary[parameterName].ParameterInfo.ParameterType;
					object value;
					if (!typeof(IEntity).IsAssignableFrom(paramType))
					{
						value = ConvertObjectToType(kvp.Value, paramType);
					}
					else// 若为数据实体类
					{
						HashObject raw = (HashObject)ConvertObjectToType(kvp.Value, typeof(HashObject));
						// One session is created lazily and reused for every entity parameter in
						// the same call; a call with no entity parameters opens none.
						if (session == null) session = new DbSession();
						value = session.ToEntity(paramType, raw);
					}
					result[parameterName] = value;
				}
			}
			return result;
		}

		private object ConvertObjectToType(object value, Type paramType)
		{
			// Delegates to ObjectConverter, using the owning service's serializer.
			return ObjectConverter.ConvertObjectToType(value, paramType, this.Owner.Serializer, "");
		}
	}
}
