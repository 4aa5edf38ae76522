// Stand-in for the application server: reads each request and writes each reply with object[] as a
// known type, which Mono's own formatter ignores, and prints one line per call.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace AppServer
{
    class Formateador : IOperationBehavior, IDispatchMessageFormatter
    {
        private OperationDescription operacion;
        private ParameterInfo[] entradas;
        private ParameterInfo[] salidas;

        public void ApplyDispatchBehavior(OperationDescription description, DispatchOperation dispatch)
        {
            operacion = description;
            ParameterInfo[] parametros = description.SyncMethod.GetParameters();
            entradas = parametros.Where(p => !p.IsOut).ToArray();
            salidas = parametros.Where(p => p.ParameterType.IsByRef).ToArray();
            dispatch.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription description, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(OperationDescription description, ClientOperation proxy) { }
        public void Validate(OperationDescription description) { }

        private DataContractSerializer Serializador(Type tipo, string nombre)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre,
                operacion.DeclaringContract.Namespace, new[] { typeof(object[]) });
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            XmlDictionaryReader lector = message.GetReaderAtBodyContents();
            lector.ReadStartElement();
            for (int i = 0; i < entradas.Length; i++)
                parameters[i] = Serializador(entradas[i].ParameterType, entradas[i].Name).ReadObject(lector);
            Console.WriteLine(operacion.Name + " " + String.Join(" ", parameters.Select(Texto)));
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Message.CreateMessage(messageVersion, operacion.Messages[1].Action, new Respuesta(escritor =>
            {
                escritor.WriteStartElement(operacion.Name + "Response", operacion.DeclaringContract.Namespace);
                if (operacion.SyncMethod.ReturnType != typeof(void))
                    Serializador(operacion.SyncMethod.ReturnType, operacion.Name + "Result").WriteObject(escritor, result);
                for (int i = 0; i < salidas.Length; i++)
                    Serializador(salidas[i].ParameterType, salidas[i].Name).WriteObject(escritor, parameters[i]);
                escritor.WriteEndElement();
            }));
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + String.Join(", ", arreglo.Select(Texto)) + "}";
        }

        private class Respuesta : BodyWriter
        {
            private readonly Action<XmlDictionaryWriter> escribir;

            public Respuesta(Action<XmlDictionaryWriter> escribir) : base(true) { this.escribir = escribir; }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer) { escribir(writer); }
        }
    }
}
