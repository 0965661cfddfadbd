// Stands in for XML-RPC.NET (CookComputing.XmlRpc), which no registry here serves.
// Only what blog2blog calls: an XML-RPC client over HTTP POST, its attributes and a proxy maker.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
	// an XML-RPC struct: member name to value
	public class XmlRpcStruct : Hashtable
	{
	}

	public enum MappingAction
	{
		Ignore
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class XmlRpcUrlAttribute : Attribute
	{
		public string Uri;

		public XmlRpcUrlAttribute(string uri)
		{
			Uri = uri;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class XmlRpcMethodAttribute : Attribute
	{
		public string Method;

		public XmlRpcMethodAttribute(string method)
		{
			Method = method;
		}
	}

	// reply members with no field are always left out here
	[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
	public class XmlRpcMissingMappingAttribute : Attribute
	{
		/// <summary>
		/// The action is ignored and the enum has only Ignore, so a reply struct that lacks one of
		/// a type's fields still maps and leaves that field at its default; XML-RPC.NET also offers
		/// MappingAction.Error, its default, under which such a missing member fails the call.
		/// </summary>
		public XmlRpcMissingMappingAttribute(MappingAction action)
		{
		}
	}

	public class XmlRpcClientProtocol
	{
		public string Url { get; set; }
		public ICredentials Credentials { get; set; }
		public bool KeepAlive { get; set; }
		public Encoding XmlEncoding { get; set; }

		public XmlRpcClientProtocol()
		{
			KeepAlive = true;
			XmlEncoding = new UTF8Encoding(false);
			// the class's XmlRpcUrl wins over its interfaces'
			Type[] interfaces = GetType().GetInterfaces();
			Type[] types = new Type[interfaces.Length + 1];
			interfaces.CopyTo(types, 0);
			types[interfaces.Length] = GetType();
			foreach (Type type in types)
			{
				XmlRpcUrlAttribute url = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRpcUrlAttribute));
				if (url != null)
				{
					Url = url.Uri;
				}
			}
		}

		// sends the call named by the method's XmlRpcMethod attribute, returns the reply as the method's return type
		public object Invoke(string methodName, object[] args)
		{
			MethodInfo method = GetType().GetMethod(methodName);
			XmlRpcMethodAttribute rpc = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));

			MemoryStream body = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = XmlEncoding;
			using (XmlWriter writer = XmlWriter.Create(body, settings))
			{
				writer.WriteStartElement("methodCall");
				writer.WriteElementString("methodName", rpc.Method);
				writer.WriteStartElement("params");
				foreach (object arg in args)
				{
					writer.WriteStartElement("param");
					WriteValue(writer, arg);
					writer.WriteEndElement();
				}
				writer.WriteEndDocument();
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
			request.Method = "POST";
			request.ContentType = "text/xml";
			request.KeepAlive = KeepAlive;
			request.Credentials = Credentials;
			request.ContentLength = body.Length;
			using (Stream stream = request.GetRequestStream())
			{
				body.WriteTo(stream);
			}

			XmlDocument reply = new XmlDocument();
			using (WebResponse response = request.GetResponse())
			{
				reply.Load(response.GetResponseStream());
			}
			XmlNode fault = reply.SelectSingleNode("/methodResponse/fault/value");
			if (fault != null)
			{
				// A fault here is a plain Exception carrying only faultString, unlike XML-RPC.NET,
				// which throws XmlRpcFaultException with both FaultCode and FaultString.
				throw new Exception((string)((XmlRpcStruct)ReadValue(fault))["faultString"]);
			}
			return ToType(ReadValue(reply.SelectSingleNode("/methodResponse/params/param/value")), method.ReturnType);
		}

		private static void WriteValue(XmlWriter writer, object value)
		{
			writer.WriteStartElement("value");
			if (value is string)
			{
				writer.WriteElementString("string", (string)value);
			}
			else if (value is int)
			{
				writer.WriteElementString("i4", value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteElementString("boolean", (bool)value ? "1" : "0");
			}
			else if (value is double)
			{
				writer.WriteElementString("double", ((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is DateTime)
			{
				writer.WriteElementString("dateTime.iso8601", ((DateTime)value).ToString("yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			}
			else if (value is byte[])
			{
				writer.WriteElementString("base64", Convert.ToBase64String((byte[])value));
			}
			else if (value is Array)
			{
				writer.WriteStartElement("array");
				writer.WriteStartElement("data");
				foreach (object item in (Array)value)
				{
					WriteValue(writer, item);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			else
			{
				// a Hashtable by its keys, any other struct or class by its public fields
				writer.WriteStartElement("struct");
				if (value is IDictionary)
				{
					foreach (DictionaryEntry member in (IDictionary)value)
					{
						WriteMember(writer, member.Key.ToString(), member.Value);
					}
				}
				else
				{
					foreach (FieldInfo field in value.GetType().GetFields())
					{
						WriteMember(writer, field.Name, field.GetValue(value));
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		// a null member is left out
		private static void WriteMember(XmlWriter writer, string name, object value)
		{
			// Null members are dropped whatever the mapping attribute says; XML-RPC.NET drops them
			// only under MappingAction.Ignore and otherwise throws.
			if (value == null)
			{
				return;
			}
			writer.WriteStartElement("member");
			writer.WriteElementString("name", name);
			WriteValue(writer, value);
			writer.WriteEndElement();
		}

		// a value as string, int, bool, double, DateTime, byte[], object[] or XmlRpcStruct
		private static object ReadValue(XmlNode value)
		{
			XmlNode typed = value.SelectSingleNode("*");
			if (typed == null)
			{
				return value.InnerText;
			}
			string text = typed.InnerText.Trim();
			switch (typed.Name)
			{
				case "i4":
				case "int":
					return int.Parse(text, CultureInfo.InvariantCulture);
				case "boolean":
					return text == "1";
				case "double":
					return double.Parse(text, CultureInfo.InvariantCulture);
				case "dateTime.iso8601":
					return DateTime.ParseExact(text, "yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture);
				case "base64":
					return Convert.FromBase64String(text);
				case "array":
					XmlNodeList items = typed.SelectNodes("data/value");
					object[] array = new object[items.Count];
					for (int i = 0; i < items.Count; i++)
					{
						array[i] = ReadValue(items[i]);
					}
					return array;
				case "struct":
					XmlRpcStruct result = new XmlRpcStruct();
					foreach (XmlNode member in typed.SelectNodes("member"))
					{
						result[member.SelectSingleNode("name").InnerText] = ReadValue(member.SelectSingleNode("value"));
					}
					return result;
				default:
					return typed.InnerText;
			}
		}

		// arrays item by item, structs into a type's public fields of the same names
		private static object ToType(object value, Type type)
		{
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			if (type.IsArray)
			{
				object[] items = (object[])value;
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
				{
					array.SetValue(ToType(items[i], type.GetElementType()), i);
				}
				return array;
			}
			XmlRpcStruct members = value as XmlRpcStruct;
			if (members != null)
			{
				object result = Activator.CreateInstance(type);
				foreach (FieldInfo field in type.GetFields())
				{
					if (members.ContainsKey(field.Name))
					{
						field.SetValue(result, ToType(members[field.Name], field.FieldType));
					}
				}
				return result;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}

	public class XmlRpcProxyGen
	{
		// an XmlRpcClientProtocol that implements the interface, each method sent through Invoke
		public static object Create(Type itf)
		{
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(itf.Name + "Proxy"), AssemblyBuilderAccess.Run);
			TypeBuilder proxy = assembly.DefineDynamicModule(itf.Name + "Proxy").DefineType(itf.Name + "Proxy",
				TypeAttributes.Public, typeof(XmlRpcClientProtocol), new Type[] { itf });
			ConstructorInfo methodAttribute = typeof(XmlRpcMethodAttribute).GetConstructor(new Type[] { typeof(string) });
			foreach (MethodInfo method in itf.GetMethods())
			{
				ParameterInfo[] parameters = method.GetParameters();
				Type[] types = Array.ConvertAll(parameters, p => p.ParameterType);
				MethodBuilder builder = proxy.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.Virtual
					| MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot, method.ReturnType, types);
				XmlRpcMethodAttribute rpc = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
				builder.SetCustomAttribute(new CustomAttributeBuilder(methodAttribute, new object[] { rpc.Method }));

				ILGenerator il = builder.GetILGenerator();
				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldstr, method.Name);
				il.Emit(OpCodes.Ldc_I4, types.Length);
				il.Emit(OpCodes.Newarr, typeof(object));
				for (int i = 0; i < types.Length; i++)
				{
					il.Emit(OpCodes.Dup);
					il.Emit(OpCodes.Ldc_I4, i);
					il.Emit(OpCodes.Ldarg, i + 1);
					if (types[i].IsValueType)
					{
						il.Emit(OpCodes.Box, types[i]);
					}
					il.Emit(OpCodes.Stelem_Ref);
				}
				il.Emit(OpCodes.Call, typeof(XmlRpcClientProtocol).GetMethod("Invoke"));
				il.Emit(OpCodes.Unbox_Any, method.ReturnType);
				il.Emit(OpCodes.Ret);
			}
			return Activator.CreateInstance(proxy.CreateType());
		}
	}
}
