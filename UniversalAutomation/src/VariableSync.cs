/*
 * Keeps database variables and the git-tracked .ua/variables.ps1 file in step, in both directions.
 * Set and Remove read the current file, drop any entry with the same name ignoring case, append
 * the new entry for Set, then reserialize the whole list and commit it as System. Sync applies
 * incoming git changes to that one file. A deletion clears every stored variable, while an add,
 * modify or rename reconciles the database by name against the file contents at that commit.
 * Secret variables are written with their secret manager's name instead of a value and are mapped
 * back to a manager by that name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using UniversalAutomation.Common.Interfaces;
namespace UniversalAutomation
{
    public class VariableSync : EntitySync<Variable>
    {
        private readonly IDatabase _database;
        private readonly ILogger _logger;
        private readonly IGitService _gitService;
        private readonly IVariableSerializer _variableSerializer;
        public override int Priority => 5;

        public VariableSync(IDatabase database, IGitService gitService, ILogger<VariableSync> logger, IVariableSerializer variableSerializer)
        {
            _database = database;
            _logger = logger;
            _gitService = gitService;
            _variableSerializer = variableSerializer;
        }

        public override void Remove(Variable entity)
        {
            var filePath = Path.Combine(".ua", "variables.ps1");
            // Names match ignoring case, so removing "Path" also drops "PATH". If no entry
            // matches, the unchanged list is still reserialized and written.
            var variables = GetCurrentVariables()
                .Where(m => !m.Name.Equals(entity.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();
            var serialized = _variableSerializer.Serialize(variables);
            _gitService.WriteFileAndCommit(filePath, serialized, $"Removed variable: {entity.Name}", "System");
        }

        public override void Set(Variable entity)
        {
            var filePath = Path.Combine(".ua", "variables.ps1");
            // Filtering first makes Set an upsert: an entry with the same name in any case is
            // replaced, and the new entry goes at the end of the list.
            var variables = GetCurrentVariables()
                .Where(m => !m.Name.Equals(entity.Name, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (entity.Secret)
            {
                // Both checks throw before anything is written, so a failed secret lookup leaves
                // the file untouched.
                if (entity.SecretManager == null)
                    throw new Exception("Secret manager was null for secret variable.");
                var secretManager = _database.SecretManagers.Where(m => m.Id == entity.SecretManager.Id).FirstOrDefault();
                if (secretManager == null)
                    throw new Exception($"Failed to locate secret manager: {entity.SecretManager.Id}");
                // For a secret, only the manager's name and the secret flag go into the file; the
                // value is not written.
                variables.Add(new VariableInfo(entity.Name, secretManager.Name, true));
            }
            else
            {
                variables.Add(new VariableInfo(entity.Name, entity.Value));
            }
            var serialized = _variableSerializer.Serialize(variables);
            _gitService.WriteFileAndCommit(filePath, serialized, $"Setting variable {entity.Name}", "System");
        }

        private IEnumerable<VariableInfo> GetCurrentVariables()
        {
            var filePath = Path.Combine(".ua", "variables.ps1");
            string content = string.Empty;
            // A missing or empty file yields an empty list, so the first Set creates the file with
            // a single entry.
            if (_gitService.FileExists(filePath))
            {
                content = _gitService.GetFileContent(filePath);
            }

            if (String.IsNullOrEmpty(content))
            {
                return new VariableInfo[0];
            }

            return _variableSerializer.Deserialize(content);
        }

        public override void Sync(GitChange change)
        {
            if (change.IsDirectory)
                return;

            // The path is compared exactly, with forward slashes and matching case; changes to any
            // other file are ignored.
            if (change.Path != ".ua/variables.ps1")
                return;

            if (change.Type == ChangeType.Deleted)
            {
                foreach (var variable in _database.Variables.ToArray())
                {
                    _database.Variables.Delete(variable);
                }
            }

            // A rename is handled like a modification, and the contents are read at the change's
            // commit rather than from the working tree.
            if (change.Type == ChangeType.Added || change.Type == ChangeType.Modified || change.Type == ChangeType.Renamed)
            {
                var contents = _gitService.GetFileContentAtCommit(change.Path, change.CommitId);
                var variables = _variableSerializer.Deserialize(contents);
                var existingVariables = _database.Variables.ToArray();
                // All three sets are computed from the snapshot in existingVariables, with names
                // compared ignoring case. For example, if the database holds A and B and the file
                // holds b and C, then A is deleted, B is updated from b and C is inserted.
                var deleted = existingVariables.Where(m => !variables.Any(x => x.Name.Equals(m.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                foreach (var variable in deleted)
                {
                    _database.Variables.Delete(variable);
                }
                var updated = existingVariables.Where(m => variables.Any(x => x.Name.Equals(m.Name, StringComparison.OrdinalIgnoreCase)))
                    .ToArray();
                foreach (var variable in updated)
                {
                    var updatedVariable = variables.First(m => m.Name.Equals(variable.Name, StringComparison.OrdinalIgnoreCase));
                    variable.Value = updatedVariable.Value;
                    if (!String.IsNullOrEmpty(updatedVariable.SecretManager))
                    {
                        // The manager is looked up by name ignoring case; FirstOrDefault gives
                        // null when no manager has that name.
                        variable.SecretManager = _database.SecretManagers.Where(m => m.Name.Equals(updatedVariable.SecretManager, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        variable.Secret = true;
                    }
                    else
                    {
                        variable.SecretManager = null;
                        variable.Secret = false;
                    }
                    _database.Variables.Update(variable);
                }
                var inserted = variables.Where(m => !existingVariables.Any(x => x.Name.Equals(m.Name, StringComparison.OrdinalIgnoreCase)));
                foreach (var variable in inserted)
                {
                    if (String.IsNullOrEmpty(variable.SecretManager))
                    {
                        _database.Variables.Insert(new Variable()
                        {
                            Name = variable.Name,
                            Value = variable.Value
                        });
                    }
                    else
                    {
                        // Inserted secret variables get a manager and the secret flag but no
                        // Value.
                        _database.Variables.Insert(new Variable()
                        {
                            Name = variable.Name,
                            SecretManager = _database.SecretManagers.Where(m => m.Name.Equals(variable.SecretManager, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(),
                            Secret = true
                        });
                    }
                }
            }

        }
    }
}
