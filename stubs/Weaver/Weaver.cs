// Stand-in of UNet's weaver: rewrites the game's compiled assembly so that [Command] and [ClientRpc]
// methods cross the wire. Each one now starts with
//     if (NetworkBehaviour.SendCommand(this, "Name", new object[] { arguments })) return;
// (SendRpc for a ClientRpc), and the stand-in's NetworkBehaviour sends the call or lets it run here.
// A woven assembly holds the type <Woven>; weaving it again changes nothing.
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

static class Weaver
{
    static void Main(string[] args)
    {
        using AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = true });
        ModuleDefinition module = assembly.MainModule;
        if (module.GetType("<Woven>") != null) return;
        TypeReference behaviour = module.GetTypeReferences().First(t => t.FullName == "UnityEngine.Networking.NetworkBehaviour");
        MethodReference command = Send(module, behaviour, "SendCommand"), rpc = Send(module, behaviour, "SendRpc");
        foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods))
            foreach (CustomAttribute attribute in method.CustomAttributes)
            {
                if (attribute.AttributeType.FullName == "UnityEngine.Networking.CommandAttribute") Weave(method, command);
                if (attribute.AttributeType.FullName == "UnityEngine.Networking.ClientRpcAttribute") Weave(method, rpc);
            }
        module.Types.Add(new TypeDefinition("", "<Woven>", TypeAttributes.NotPublic | TypeAttributes.Abstract | TypeAttributes.Sealed, module.TypeSystem.Object));
        assembly.Write(new WriterParameters { WriteSymbols = true });
    }

    // bool NetworkBehaviour.name(NetworkBehaviour target, string method, object[] args)
    static MethodReference Send(ModuleDefinition module, TypeReference behaviour, string name)
    {
        var send = new MethodReference(name, module.TypeSystem.Boolean, behaviour);
        send.Parameters.Add(new ParameterDefinition(behaviour));
        send.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
        send.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));
        return send;
    }

    static void Weave(MethodDefinition method, MethodReference send)
    {
        method.Body.SimplifyMacros();
        ILProcessor il = method.Body.GetILProcessor();
        Instruction start = method.Body.Instructions[0];
        il.InsertBefore(start, il.Create(OpCodes.Ldarg_0));
        il.InsertBefore(start, il.Create(OpCodes.Ldstr, method.Name));
        il.InsertBefore(start, il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        il.InsertBefore(start, il.Create(OpCodes.Newarr, method.Module.TypeSystem.Object));
        foreach (ParameterDefinition parameter in method.Parameters)
        {
            il.InsertBefore(start, il.Create(OpCodes.Dup));
            il.InsertBefore(start, il.Create(OpCodes.Ldc_I4, parameter.Index));
            il.InsertBefore(start, il.Create(OpCodes.Ldarg, parameter));
            if (parameter.ParameterType.IsValueType) il.InsertBefore(start, il.Create(OpCodes.Box, parameter.ParameterType));
            il.InsertBefore(start, il.Create(OpCodes.Stelem_Ref));
        }
        il.InsertBefore(start, il.Create(OpCodes.Call, send));
        il.InsertBefore(start, il.Create(OpCodes.Brfalse, start));
        il.InsertBefore(start, il.Create(OpCodes.Ret));
        method.Body.OptimizeMacros();
    }
}
