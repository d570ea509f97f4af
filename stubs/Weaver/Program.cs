// Stand-in for Mirror's weaver, run on the game's assembly after each compile: a [Command] method
// gets a prologue that, where isServer is false, sends its name and arguments to the server through
// NetworkBehaviour.SendCommand and returns; the server runs the method itself. A method already woven
// is left alone, so weaving twice changes nothing.
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

using var module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = true });
TypeDefinition behaviour = module.GetType("Mirror.NetworkBehaviour");
MethodReference send = behaviour.Methods.First(m => m.Name == "SendCommand");
MethodReference isServer = behaviour.Properties.First(p => p.Name == "isServer").GetMethod;
bool changed = false;
foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).ToList())
{
    if (!method.HasBody || !method.CustomAttributes.Any(a => a.AttributeType.FullName == "Mirror.CommandAttribute")
        || method.Body.Instructions.Any(i => i.Operand is MethodReference m && m.Name == send.Name)) continue;
    ILProcessor il = method.Body.GetILProcessor();
    Instruction body = method.Body.Instructions[0];
    void Put(Instruction instruction) => il.InsertBefore(body, instruction);
    Put(il.Create(OpCodes.Ldarg_0));
    Put(il.Create(OpCodes.Call, isServer));
    Put(il.Create(OpCodes.Brtrue, body));
    Put(il.Create(OpCodes.Ldarg_0));
    Put(il.Create(OpCodes.Ldstr, method.Name));
    Put(il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
    Put(il.Create(OpCodes.Newarr, module.TypeSystem.Object));
    foreach (ParameterDefinition parameter in method.Parameters)
    {
        Put(il.Create(OpCodes.Dup));
        Put(il.Create(OpCodes.Ldc_I4, parameter.Index));
        Put(il.Create(OpCodes.Ldarg, parameter));
        if (parameter.ParameterType.IsValueType) Put(il.Create(OpCodes.Box, parameter.ParameterType));
        Put(il.Create(OpCodes.Stelem_Ref));
    }
    Put(il.Create(OpCodes.Call, send));
    Put(il.Create(OpCodes.Ret));
    changed = true;
}
if (changed) module.Write(new WriterParameters { WriteSymbols = true });
