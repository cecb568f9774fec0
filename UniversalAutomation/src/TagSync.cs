/*
 * Keeps the full tag list in one repository file and mirrors it into the database. Set and Remove
 * read the whole file, change one tag by name ignoring case, write every tag back and commit as
 * "System". Sync reloads the file at the committed version. An added file inserts the tags not yet
 * stored. A modified file inserts or updates each listed tag and deletes stored tags it no longer
 * lists, together with their script links. A deleted file clears all tags and all script links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Text;

namespace UniversalAutomation
{
    /// <summary>
    /// Keeps every tag in ".ua/tags.ps1" as a PowerShell script with one constructor call per tag;
    /// the file is read back from its syntax tree.
    /// </summary>
    public class TagSync : EntitySync<Tag>
    {
        private readonly IGitService _gitService;
        private readonly IDatabase _database;
        /// <summary>
        /// Shared by Set and Remove; Sync reads the same file by its forward-slash path.
        /// </summary>
        private static string TagFile = Path.Combine(".ua", "tags.ps1");

        public TagSync(IGitService gitService, IDatabase database)
        {
            _gitService = gitService;
            _database = database;
        }
        public override int Priority => 1;


        public override void Remove(Tag entity)
        {
            // With no file there is no stored list, so nothing is rewritten.
            if (!_gitService.FileExists(TagFile))
            {
                return;
            }
            var content = _gitService.GetFileContent(TagFile);
            var tags = Deserialize(content);
            // Drops every tag whose name equals the removed one ignoring case.
            tags = tags.Where(m => !m.Name.Equals(entity.Name, StringComparison.OrdinalIgnoreCase));
            content = Serialize(tags);
            _gitService.WriteFileAndCommit(TagFile, content, "Removed tag: "+entity.Name, "System");
        }

        public override void Set(Tag entity)
        {
            // A missing file is read as empty content.
            string content = string.Empty;
            if (_gitService.FileExists(TagFile))
            {
                 content = _gitService.GetFileContent(TagFile);
            }
            var tags = Deserialize(content).ToList();
            // An existing name in another casing is replaced by the new entity, so "prod" replaces
            // "Prod". The commit message then says "Updated", and the replaced tag moves to the
            // end of the file.
            var modified = tags.Any(m => m.Name.Equals(entity.Name, StringComparison.OrdinalIgnoreCase));
            tags = tags.Where(m => !m.Name.Equals(entity.Name, StringComparison.OrdinalIgnoreCase)).ToList();
            tags.Add(entity);
            content = Serialize(tags);
            _gitService.WriteFileAndCommit(TagFile, content, modified?"Updated tag: "+entity.Name:"Added tag: " + entity.Name, "System");
        }

        private IEnumerable<Tag> Deserialize(string content)
        {
            // Reading the file keeps the Tag objects its constructor calls describe; nothing in it
            // is run.
            return DataScriptReader.Read<Tag>(content);
        }

        private static string Quote(string value)
        {
            // Doubles single quotes for PowerShell single-quoted strings, e.g. "Bob's" becomes
            // "Bob''s". A null value joins the line as nothing, which writes ''.
            return value == null ? null : value.Replace("'", "''");
        }

        private string Serialize(IEnumerable<Tag> tags)
        {
            var sb = new StringBuilder();
            foreach (var tag in tags)
            {
                // Each line calls the three-argument constructor with the name, description and
                // color in that order.
                sb.AppendLine("[UniversalAutomation.Tag]::new('" + Quote(tag.Name) + "', '" + Quote(tag.Description) + "', '" + Quote(tag.Color) + "')");
            }
            return sb.ToString();
        }

        public override void Sync(GitChange gitChange)
        {
            // The path test ignores case, unlike the schedule and tag-link syncs.
            if (!gitChange.Path.Equals(".ua/tags.ps1", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Only Added, Deleted and Modified changes are handled; other change types leave the
            // database as it is.
            if (gitChange.Type == ChangeType.Added)
            {

                string content = _gitService.GetFileContentAtCommit(".ua/tags.ps1", gitChange.CommitId);
                var tags = Deserialize(content);
                foreach (var tag in tags)
                {
                    // A commit applied again after a failed sync finds its tags stored.
                    if (_database.Tags.Where(m => m.Name == tag.Name).Exists())
                        continue;
                    _database.Tags.Insert(tag);
                }
            }

            if (gitChange.Type == ChangeType.Deleted)
            {
                // Every tag and every script-tag link is removed, whichever scripts they belong
                // to.
                var tags = _database.Tags.ToArray();
                foreach (var item in tags)
                {
                    _database.Tags.Delete(item);
                }
                foreach (var item in _database.ScriptTags.ToArray())
                {
                    _database.ScriptTags.Delete(item);
                }
            }
            if (gitChange.Type == ChangeType.Modified)
            {
                var content = _gitService.GetFileContentAtCommit(".ua/tags.ps1", gitChange.CommitId);
                var tags = Deserialize(content);

                foreach (var tag in tags)
                {
                    // Matching names exactly, a new tag is added and a known one takes the file's
                    // color and description, while the removal pass below ignores case.
                    var existing = _database.Tags.Where(m => m.Name == tag.Name).FirstOrDefault();
                    if (existing == null)
                    {
                        _database.Tags.Insert(tag);
                    }
                    else
                    {
                        existing.Color = tag.Color;
                        existing.Description = tag.Description;
                        _database.Tags.Update(existing);
                    }
                }

                // Stored tags are read again after the upserts, so a tag that was just inserted is
                // checked too and is kept because the file lists it.
                var existingTags = _database.Tags.ToArray();
                foreach (var tag in existingTags)
                {
                    var exists = tags.Any(m => m.Name.Equals(tag.Name, StringComparison.OrdinalIgnoreCase));
                    if (!exists)
                    {
                        _database.Tags.Delete(tag);
                        // Links are found by tag name, matching it exactly.
                        var scriptTags = _database.ScriptTags.Where(m => m.Tag.Name == tag.Name).ToArray();
                        foreach (var item in scriptTags)
                        {
                            _database.ScriptTags.Delete(item);
                        }
                    }

                }
            }
        }

    }
}
