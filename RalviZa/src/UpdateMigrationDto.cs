/*
 * Payload for updating a migration by id with its uploaded files and a version string.
 */
namespace RalviZa
{
    using System;
    using System.Collections.Generic;

    public class UpdateMigrationDto
    {
        public Guid Id { get; set; }
        public List<UploadedFile> Files { get; set; }
        public string Version { get; set; }
    }
}
