/*
 * Prints the configs, each device with its peers' names, and one Address value reached from the
 * first config, all from the Protection database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.DataAdapter;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;

// Reads the sample database Protection.xml, which lies beside DB.Service.dll.
var service = DataAccessService.Instance(PACType.Protection);

var configs = service.RetreiveConfigsList();
foreach (var config in configs)
{
    Console.WriteLine($"Config {config.UUID}: {config.Name}");
}

foreach (var device in service.RetriveOneSet("Devices", true).ChildNodesList)
{
    // With recursion the reference children are full records, so their names print; the file
    // stores only their UUIDs.
    var peers = device.ChildNodesList.OfType<Reference>().SelectMany(r => r.ChildNodesList).Select(r => r.Name);
    Console.WriteLine($"Device {device.Name}, peers: {string.Join(", ", peers)}");
}

// configs[0] throws when no config exists; the result is keyed by field name.
var values = service.GetConfigurationFieldesValue(
    new Dictionary<string, List<string>> { { "Devices", new List<string> { "Address" } } }, configs[0].UUID);
Console.WriteLine($"Address of the first device of {configs[0].Name}: {values["Address"]}");
