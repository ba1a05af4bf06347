/*
 * Builds a WCF client channel for contract T over net.tcp without security, to a given host and
 * port. ServiceWrapper creates the factory, applies KnownTypesBehavior to its endpoint and only
 * then creates the channel, because the endpoint's behaviors are fixed once the channel exists.
 * KnownTypesBehavior swaps each operation's serializer behavior for one that also hands the
 * operation's declared known types to the serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T> where T : class
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            /******************   El EndPoint del servicio en el servidor de aplicaciones */
            EndpointAddress endPoint = new EndpointAddress(string.Format("net.tcp://{0}:{1}/", servidor, puerto));
            // The binding must match the host's endpoint, which ServidorKactus also opens with
            // SecurityMode.None.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), endPoint);
            KnownTypesBehavior.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /******************   Mono no entrega al serializador los ServiceKnownType de las operaciones síncronas: este comportamiento se los entrega */
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public KnownTypesBehavior(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Union merges the serializer's known types with the operation's own, dropping any
            // type that is in both.
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operacion.KnownTypes).ToList());
        }

        /// <summary>
        /// Used on both the client endpoint here and the host endpoint in ServidorKactus, so both
        /// sides serialize with the same known types.
        /// </summary>
        public static void Aplicar(ServiceEndpoint endPoint)
        {
            foreach (OperationDescription operacion in endPoint.Contract.Operations)
            {
                // Removing the default first leaves the replacement as the operation's only
                // serializer behavior.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new KnownTypesBehavior(operacion));
            }
        }
    }
}
