// The library's example: calls the RestApi method named on the command line with the arguments
// after it (PlayerID as a comma-separated list) and prints the reply JSON.
using System;
using System.Linq;
using System.Reflection;
using AutoUpdater;

class Program
{
	static void Main(string[] args)
	{
		MethodInfo method = typeof(RestApi).GetMethod(args.Length > 0 ? args[0] : "");
		if (method == null || method.DeclaringType != typeof(RestApi))
		{
			Console.WriteLine("Methods: " + string.Join(", ", typeof(RestApi).GetMethods().Where(m => m.DeclaringType == typeof(RestApi)).Select(m => m.Name)));
			return;
		}
		object[] values = method.GetParameters().Select((p, i) => p.ParameterType == typeof(string[])
			? args[i + 1].Split(',') : Convert.ChangeType(args[i + 1], p.ParameterType)).ToArray();
		Console.WriteLine(method.Invoke(new RestApi(), values));
	}
}
