// Stand-in for Windows Installer (msiexec and its custom-action host, SfxCA), which these machines lack.
// It holds the session's property table and does the host's part only: it hands one custom action to
// DTF's own CustomActionProxy and serves the remote MSI calls that the actions make from that table.
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    public static unsafe class CustomActionHost
    {
        const int SessionHandle = 1;
        const int VT_I4 = 3;
        const int VT_LPWSTR = 31;
        static readonly int FieldSize = 2 * IntPtr.Size;
        static readonly IntPtr Response = Marshal.AllocHGlobal(4 * FieldSize);
        static IntPtr responseString;

        static Dictionary<string, string> properties;
        static Dictionary<int, Dictionary<int, string>> records;
        static List<string> log;
        static int lastHandle;
        static bool printLog;

        // msiexec's form: CustomActionName NAME=VALUE ...
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: <CustomActionName> [NAME=VALUE ...]");
                return 2;
            }
            var table = new Dictionary<string, string>();
            foreach (var arg in args.Skip(1))
            {
                var equals = arg.IndexOf('=');
                if (equals <= 0)
                {
                    Console.Error.WriteLine($"not NAME=VALUE: {arg}");
                    return 2;
                }
                table[arg.Substring(0, equals)] = arg.Substring(equals + 1);
            }
            var run = Run(args[0], table, true);
            foreach (var property in run.Properties.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                Console.WriteLine($"{property.Key}={property.Value}");
            }
            Console.WriteLine(run.Result);
            return run.Result == ActionResult.Success ? 0 : 1;
        }

        // Runs one action of CustomActionsExtensions with these properties, as SfxCA does
        public static (ActionResult Result, Dictionary<string, string> Properties, List<string> Log) Run(
            string action, IDictionary<string, string> table, bool printLog = false)
        {
            properties = new Dictionary<string, string>(table);
            records = new Dictionary<int, Dictionary<int, string>>();
            log = new List<string>();
            lastHandle = SessionHandle;
            CustomActionHost.printLog = printLog;
            var proxy = typeof(Session).Assembly.GetType("Microsoft.Deployment.WindowsInstaller.CustomActionProxy");
            var invoke = proxy.GetMethod("InvokeCustomAction", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            delegate* unmanaged<int, IntPtr, IntPtr*, void> serve = &Serve;
            var entryPoint = "CustomActionsExtensions!WinInstallerCustomActions.CustomActions." + action;
            var result = (ActionResult)(int)invoke.Invoke(null, new object[] { SessionHandle, entryPoint, (IntPtr)serve });
            return (result, properties, log);
        }

        // DTF's MsiRemoteInvoke: each request and response is 4 fields of a VARTYPE tag and a value
        [UnmanagedCallersOnly]
        static void Serve(int id, IntPtr request, IntPtr* response)
        {
            if (responseString != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(responseString);
                responseString = IntPtr.Zero;
            }
            for (var i = 0; i < 4 * FieldSize; i += 4)
            {
                Marshal.WriteInt32(Response, i, 0);
            }
            *response = Response;
            var result = 0;
            switch (id)
            {
                // An unknown handle is ignored and gets 0 here, whereas Windows Installer's
                // MsiCloseHandle answers ERROR_INVALID_HANDLE.
                case 1: // MsiCloseHandle
                    records.Remove(ReadInt(request, 0));
                    break;
                case 2: // MsiCreateRecord
                    result = ++lastHandle;
                    records[result] = new Dictionary<int, string>();
                    break;
                // Every mode query gets 0 (false) in this stub, unlike Windows Installer, which
                // reports the session's real state, so actions never see a scheduled, rollback or
                // commit run.
                case 17: // MsiGetMode: an immediate action
                    break;
                case 18: // MsiGetProperty
                    properties.TryGetValue(ReadString(request, 1), out var value);
                    responseString = Marshal.StringToHGlobalUni(value ?? "");
                    Marshal.WriteInt32(Response, FieldSize, VT_LPWSTR);
                    Marshal.WriteIntPtr(Response, FieldSize + IntPtr.Size, responseString);
                    break;
                case 22: // MsiProcessMessage: the record's field 0 is one log line
                    records[ReadInt(request, 2)].TryGetValue(0, out var line);
                    log.Add(line);
                    if (printLog)
                    {
                        Console.WriteLine(line);
                    }
                    result = 1;
                    break;
                case 32: // MsiRecordSetString
                    records[ReadInt(request, 0)][ReadInt(request, 1)] = ReadString(request, 2);
                    break;
                // A null or empty value stays in the table as an empty string here, unlike Windows
                // Installer's MsiSetProperty, which removes the property.
                case 39: // MsiSetProperty
                    properties[ReadString(request, 1)] = ReadString(request, 2) ?? "";
                    break;
                // Calls that Windows Installer would carry out fail here and only add a log line.
                default:
                    log.Add($"Windows Installer stand-in: remote MSI function {id} is not served");
                    result = 1; // ERROR_INVALID_FUNCTION
                    break;
            }
            Marshal.WriteInt32(Response, 0, VT_I4);
            Marshal.WriteInt32(Response, IntPtr.Size, result);
        }

        static int ReadInt(IntPtr request, int field)
        {
            return Marshal.ReadInt32(request, field * FieldSize + IntPtr.Size);
        }

        static string ReadString(IntPtr request, int field)
        {
            return Marshal.PtrToStringUni(Marshal.ReadIntPtr(request, field * FieldSize + IntPtr.Size));
        }
    }
}
