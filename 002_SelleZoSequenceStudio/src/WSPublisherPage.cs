/*
 * Base page for activities that publish web services into a configured folder and register them in
 * its project file. Folder walkers collect the paths or contents of .cs files and skip hidden
 * folders. BuildServiceContent and SaveTargetFile turn a target .asmx path into a code-behind, an
 * .asmx and a .resx, built from the Template Service files. GenerateClass and GenerateNamespace
 * derive the identifiers from that path, and IncludeInProject then lists the new files in the
 * project XML. The code treats WEB_SERVICE_PATH as an absolute folder ending in a backslash, and
 * every target path must start with it.
 */
using System;
using System.Xml;//Used to modify the VS.NET Project file
using System.IO;//Used to create/save/open new/existing WebService & Resource files.
using System.Web;//Used to make a full path (ASP.NET) from a full/relative path.
using System.Text;//Used to add the WebService path to each submit form in the HTML doc
using System.Configuration;

using SelleZo.Sequence.Studio.BasePages;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.Studio
{
	public class WSPublisherPage<T>: ActivityPage<T> where T : Activity
	{
		#region Fields

		/// <summary>
		/// Root folder of the published services. Other paths are built by appending to it and cut
		/// back by its length, so its exact spelling must match the start of every target path.
		/// </summary>
		public string WEB_SERVICE_PATH = System.Web.Configuration.WebConfigurationManager.AppSettings["WEB_SERVICE_PATH"];
		/// <summary>
		/// The template .asmx. Its .cs and .resx siblings are reached by appending those
		/// extensions, e.g. TemplateServices.asmx.cs.
		/// </summary>
		public string WEB_SERVICE_TEMPLATE = System.Web.Configuration.WebConfigurationManager.AppSettings["WEB_SERVICE_PATH"] + "Template Service\\TemplateServices.asmx";

		#endregion

		#region Common Methods



		//This function will get list of "*.cs" files of all directory and subdirectory starting from given directy name as a parameter.
		protected void GetAllCsFilesPaths(string srcFolderName, StringBuilder builder) 
		{			
			// Subfolders are listed before the folder's own files, so for root R with child A, A's
			// files come before R's. A folder that has subfolders recurses and lists its own files
			// as that call's last step, while a leaf folder is listed directly.
			string[] Folders = System.IO.Directory.GetDirectories(srcFolderName);

			foreach(string folderName in Folders) 
			{
				// Added the attribute check to hide all hidden folder
				if((File.GetAttributes(folderName) & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					if(System.IO.Directory.GetDirectories(folderName).Length != 0)
					{
						GetAllCsFilesPaths(folderName, builder);			
					}
					else
					{
						GetAllFileNamesInFolder(folderName, builder);
					}
				}
			}

			// The starting folder itself is never checked for the hidden attribute.
			GetAllFileNamesInFolder(srcFolderName, builder);
		}

		//This function will get content of all ".cs" files of each directory and subdirectory starting from given folder as a parameter.
		protected void GetAllCsFilesContent(string srcFolderName, System.Collections.ArrayList FileContents, string WorkFile) 
		{			
			// Uses the same depth-first order as GetAllCsFilesPaths: each visible subfolder's tree
			// is read before this folder's files, and a hidden folder is skipped together with
			// everything under it.
			string[] Folders = System.IO.Directory.GetDirectories(srcFolderName);

			foreach(string folderName in Folders) 
			{
				// Added the attribute check to hide all hidden folder
				if((File.GetAttributes(folderName) & FileAttributes.Hidden) != FileAttributes.Hidden)
				{
					GetAllCsFilesContent(folderName, FileContents, WorkFile);
				}
			}

			// WorkFile is passed down unchanged, so one file can be excluded wherever it sits in
			// the tree.
			ReadAllCsFilesInFolder(srcFolderName, FileContents, WorkFile);

		}

		//This function will generate a string representing the content of an *BLANK* installable WebService
		//............... According to the details in FilePath (used to generate the class name & namespace)
		protected string BuildServiceContent(string FilePath)
		{
			//Defined variable outside the try to use these variable in the finally block

			string TsPath = WEB_SERVICE_TEMPLATE + ".cs";

			// Both identifiers are computed before .cs is appended. GenerateClass strips only the
			// last extension, so Orders.asmx gives Orders, whereas Orders.asmx.cs would give
			// Orders_asmx.
			string ClassName = this.GenerateClass(FilePath);

			string Namespace = this.GenerateNamespace(FilePath);

			StreamReader TsContent = null;

			string CsContent = null;
			//Defined variable outside the try to use these variable in the finally block for closing the stream
			FilePath += ".cs";

			try
			{
				// An existing code-behind is returned untouched, keeping any code already in it.
				// Only a new service gets the template, with every occurrence of TemplateServices
				// and TemplateNamespace replaced.
				if(File.Exists(FilePath))
				{
					//Use the existing file if exist
					TsContent = File.OpenText(FilePath);

					CsContent = TsContent.ReadToEnd();

					TsContent.Close();

					// Nulling the reader after it is closed keeps the finally block from closing
					// it again, so the finally acts only when reading failed partway.
					TsContent = null;
				}
				else
				{
					//Use the template file from the Template Service
					TsContent = File.OpenText(TsPath);
				
					CsContent = TsContent.ReadToEnd();
				
					TsContent.Close();

					TsContent = null;

					//In this function we return the full content of the cs file 
					//..............: with the correct attributes
					CsContent = CsContent.Replace ("TemplateServices", ClassName).Replace("TemplateNamespace", Namespace);
				}
			}
			finally
			{
				if(TsContent != null)
				{
					TsContent.Close();
				}
			}
		
			return CsContent;
		}

		//This function will save the target webservice 
		protected void SaveTargetFile(string CsContent, string FilePath)
		{
			//Defined variable outside the try to use these variable in the finally block

			string TsPath = WEB_SERVICE_TEMPLATE;

			StreamWriter TargetFile = null;

			StreamReader TsContent = null;

			// FilePath here is the .asmx path. The class and namespace written into the .asmx must
			// match those BuildServiceContent put into CsContent, and both are derived from this
			// same path.
			string ClassName = this.GenerateClass(FilePath);

			string Namespace = this.GenerateNamespace(FilePath);

			//The folder that will hold the ".cs" & ".asmx" & ".resx" files
			string FolderPath = Path.GetDirectoryName(FilePath);

			try
			{
				//The folder is essential before trying to create the files
				if ( ! Directory.Exists(FolderPath))
				{
					Directory.CreateDirectory(FolderPath);
				}


				//Check if the service file already exist, if not, 
				//..............: we need to create it from the template
				if ( ! File.Exists(FilePath)) 
				{
					//In order to add a file in String format, we need to create it as an empty file first,
					//..............: then to copy the data from the string into it using the StreamWriter
					TargetFile = File.CreateText(FilePath + ".cs");

					//Write the content to the *.cs file
					TargetFile.Write(CsContent);
                    TargetFile.Close();


                    TargetFile = null;

					//The first pass writes the service file, the second the ".resx" file
					for (int i =0; i < 2; i++)
					{
						// Pass 0 copies TemplateServices.asmx to Orders.asmx. Pass 1 copies
						// TemplateServices.asmx.resx to Orders.asmx.resx, because both paths gain
						// .resx at the end of pass 0.
						TsContent = File.OpenText(TsPath);

						//Initiating the StreamWriter with the correct encoding
						TargetFile = new StreamWriter(FilePath, false, TsContent.CurrentEncoding);


						string FileContent = TsContent.ReadToEnd();


						if(i == 0)
						{
                            // Only the .asmx gets its placeholders replaced, while the .resx is
                            // copied verbatim. The suffixes are appended after this pass's streams
                            // are open, so they redirect only the next pass.
                            FileContent = FileContent.Replace("TemplateServices", ClassName).Replace("TemplateNamespace", Namespace);

							FilePath += ".resx";

							TsPath += ".resx";
						}					

						TargetFile.Write(FileContent);
						
						TsContent.Close();

						TargetFile.Close();

						TargetFile = null;
						
						TsContent = null;
					}
								
					//Last step is to add the new WebService into the VisualStudio.NET solution
					//..............: This is done by modifing the attributes of the WebService .csproj file.

					//First we remove the extention of the file	(last 5 chars)							
					FilePath = FilePath.Remove(FilePath.Length - 5 , 5);
	
					// Reached only for a new service, with the .resx suffix cut off so
					// IncludeInProject receives Orders.asmx again. It swallows its own failures,
					// so the written files remain even if the project cannot be updated.
					IncludeInProject(FilePath);             
				}
				else
				{
					// For an existing .asmx, only the code-behind is overwritten with CsContent,
					// and the .asmx, .resx and project file are left as they are.
					TargetFile = File.CreateText(FilePath + ".cs");

					//Write the content to the *.cs file
					TargetFile.Write(CsContent);
					TargetFile.Close();
					TargetFile = null;
				}


			}
			finally
			{
				//When an exception is thrown all files stream are closed.
				if(TargetFile != null) TargetFile.Close();
				if(TsContent != null) TsContent.Close();
			}						
		}

		//This function will read content of all ".cs" files of given folder into the ArrayList with context the content of files as string
		protected void ReadAllCsFilesInFolder(string FolderName, System.Collections.ArrayList FileContents, string WorkFile) 
		{			
			StreamReader ServiceFile = null;
			try
			{
				// Reads only this folder. Recursion into subfolders is done by
				// GetAllCsFilesContent.
				string[] Files = System.IO.Directory.GetFiles(FolderName, "*.cs");
			
				foreach(string filename in Files) 
				{
					// Full paths are compared ignoring case, so WorkFile must be non-null and in
					// the form Directory.GetFiles returns, e.g. C:\WS\Sales\Orders.asmx.cs. A
					// relative WorkFile excludes nothing.
					if(filename.ToLower() != WorkFile.ToLower())
					{
						ServiceFile = File.OpenText(filename);

						// Contents are added as whole strings in enumeration order, without their
						// file names.
						FileContents.Add(ServiceFile.ReadToEnd());

						ServiceFile.Close();

						ServiceFile = null;
					}
				}

			}
			finally
			{
				if(ServiceFile != null) ServiceFile.Close();
			}

		}

		//This function will append the path of each ".cs" file of the given folder to the builder, each followed by ';'.
		protected void GetAllFileNamesInFolder(string FolderName, StringBuilder builder)
		{
			string[] Files = System.IO.Directory.GetFiles(FolderName, "*.cs");

			foreach(string filename in Files)
			{
				// Every path gets a trailing semicolon, so two files give C:\a\x.cs;C:\a\y.cs; and
				// a split on ';' yields an empty last entry.
				builder.AppendFormat("{0};", filename);
			}
		}

		/// <summary>
		/// This function will add the value of the webservice path as a JavaScript global variable to the 
		/// 				HTML document, which is then used to place the location of the webservice when
		///					the document will be submited, or for AJAX communication.
		/// </summary>
		protected void AddWebServicePathToHTML()
		{
			StringBuilder WebServicePath = new StringBuilder();
			WebServicePath.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			// Backslashes are doubled so the JavaScript string keeps them: C:\WS\ becomes
			// C:\\WS\\. The script is written to the response at the moment of the call, so it
			// lands wherever the output has reached.
			WebServicePath.AppendFormat("var WebServicePath = \"{0}\";\n",(WEB_SERVICE_PATH.Replace("\\", "\\\\")));
			WebServicePath.Append("//-->\n</script>\n");
			Response.Write(WebServicePath.ToString());
		}

		/// <summary>
		/// This function will add the value of the webservice path & Subfolder (Optional) as a JavaScript global variable 
		/// 				to the HTML document, which is then used to place the location of the webservice when
		///					the document will be submited, or for AJAX communication.
		/// </summary>
		protected void AddWebServicePathToHTML(string SubFolder)
		{
			StringBuilder WebServicePath = new StringBuilder();
			WebServicePath.Append("\n<script type=\"text/javascript\">\n<!--\n\t");
			// The subfolder is escaped the same way and concatenated with no separator added, so
			// C:\WS\ plus Sales gives C:\\WS\\Sales.
			WebServicePath.AppendFormat("var WebServicePath = \"{0}\";\n",(WEB_SERVICE_PATH.Replace("\\","\\\\") + SubFolder.Replace("\\","\\\\")));
			WebServicePath.Append("//-->\n</script>\n");
			Response.Write(WebServicePath.ToString());
		}

		// Checkin operation need to create an adequate Namespace that can be taken 
		// ..............: from the FilePath. Note the format slightly differs then the GenerateClass.
		protected string GenerateNamespace(string FilePath)
		{
            //Extract the file name from file path.

            Regex regex = new Regex(@"\W");

			int Pos = FilePath.LastIndexOf(@"\") + 1;

			string FileName = FilePath.Substring(Pos, FilePath.Length - Pos);

			// The file name is cut at its first dot, so Orders.asmx and Orders.asmx.cs both give
			// Orders. A name without a dot makes Substring throw.
			FileName = FileName.Substring(0, FileName.IndexOf("."));

            // Extract the webservice class library folder name from the webservice path. remove the trailing '\'		

            string Namespace = WEB_SERVICE_PATH.TrimEnd(new []{'\\'});

            // Only the last folder name of WEB_SERVICE_PATH becomes the root namespace, e.g.
            // C:\Services\My-WS\ gives My-WS, which the regex turns into My_WS.
            Namespace = Namespace.Substring(Namespace.LastIndexOf('\\') + 1);

            Namespace = regex.Replace(Namespace, @"_");

            // A C# identifier cannot begin with a digit, hence the underscore prefix. The same
            // rule is applied to each folder segment below.
            if (Char.IsDigit(Namespace[0]))
            {
                Namespace = "_" + Namespace;
            }

            //We need the relative path from the webservice path as the NS.
			FilePath = FilePath.Remove(0, WEB_SERVICE_PATH.Length);

			// Some folder names are made with an incompetiable settings with namespace, e.g.: 11_05_24[17;21;10]
			string[] dirs = Path.GetDirectoryName(FilePath).Split(new[] { '\\', '/'} );
			// We need to convert any invalid char into a valid one (Regex)
			foreach (string dir in dirs)
			{
			    // A file directly under WEB_SERVICE_PATH has an empty directory name, which splits
			    // into one empty segment that is skipped here.
			    if (dir.Length == 0)
			    {
			        continue;
			    }

			    // For Sales\11_05_24[17;21;10]\Orders.asmx under C:\Services\My-WS\, the result is
			    // My_WS.Sales._11_05_24_17_21_10_.Orders.
			    if (Char.IsDigit(dir[0]))
			    {
			        Namespace += "._" + regex.Replace(dir, @"_");
			    }
			    else
			    {
			        Namespace += "." + regex.Replace(dir, @"_");
			    }

			}

			//We append the file name.
			return Namespace.Trim(new []{'.'}) + "." + regex.Replace(FileName , "_");
		}


		// We need to generate the class name the same way the IDE does it. 
		// ..............: The regular expression is to remove invalid chars and to replace them with "_".
		protected string GenerateClass(string FilePath)
		{
		    Regex regex = new Regex(@"\W");

		    // Folders play no part in the name. 2024 Report.asmx becomes 2024 Report, then
		    // 2024_Report, then _2024_Report.
		    string ClassName = Path.GetFileNameWithoutExtension(FilePath);

		    ClassName = regex.Replace(ClassName, @"_");

		    // An empty file name makes this indexer throw.
		    if (Char.IsDigit(ClassName[0]))
		    {
		        ClassName = "_" + ClassName;
		    }

		    return ClassName;
		}

		/// <summary>
		/// This function will append the new asmx & cs & resx to the WebService project
		///					in VS.NET. It will incorporate the file in the XML by adding 
		///					attributes of the file to a new xml element in the project file.
		/// </summary>
		/// <param name="FilePath"> The file path is used for this function to extract a FileName, FolderPath, & Extention
		///       </param>
		protected void IncludeInProject(string FilePath)
		{

			// The project file name comes from the WEB_SERVICE_CSPROJ setting and is taken as
			// relative to WEB_SERVICE_PATH.
			string ProjectPath = WEB_SERVICE_PATH + ConfigurationManager.AppSettings["WEB_SERVICE_CSPROJ"];
			
			//Defined variable outside the try to use these variable in the finally block

			XmlTextWriter ProjectFile = null;
			StreamReader XMLFile = null;
			
			try
			{
				XMLFile = new StreamReader(ProjectPath, System.Text.Encoding.UTF8);

				XmlDocument ProjectXML = new XmlDocument();

				// With no resolver, external entities or DTDs referenced by the project file are
				// not fetched. Preserving whitespace keeps the file's existing layout when it is
				// saved.
				ProjectXML.XmlResolver = null;

				ProjectXML.PreserveWhitespace = true;
				
				ProjectXML.Load(XMLFile);

				// Closed right after loading so the same file can be reopened for writing below.
				XMLFile.Close();
						
				// The XPath expects the VisualStudioProject/CSHARP/Files/Include layout. If that
				// node is absent, Includes is null, AppendChild throws, and only the warning is
				// logged.
				XmlNode Includes = ProjectXML.SelectSingleNode("//VisualStudioProject/CSHARP/Files/Include");

				string FileName = Path.GetFileName(FilePath);

				// C:\WS\Sales\Orders.asmx under C:\WS\ gives Sales. The entries then read
				// Sales\Orders.asmx, Sales\Orders.asmx.cs and Sales\Orders.asmx.resx.
				string FolderPath = Path.GetDirectoryName(FilePath).Remove(0, WEB_SERVICE_PATH.Length);

				XmlNode AspxNode = ProjectXML.CreateElement("File");

				XmlNode CsNode = ProjectXML.CreateElement("File");

				XmlNode ResxNode = ProjectXML.CreateElement("File");

				XmlAttribute AspxRelPath = ProjectXML.CreateAttribute("RelPath");

				XmlAttribute CsRelPath = ProjectXML.CreateAttribute("RelPath");

				XmlAttribute ResxRelPath = ProjectXML.CreateAttribute("RelPath");

				XmlAttribute AspxBuildAction = ProjectXML.CreateAttribute("BuildAction");

				XmlAttribute CsBuildAction = ProjectXML.CreateAttribute("BuildAction");

				XmlAttribute ResxBuildAction = ProjectXML.CreateAttribute("BuildAction");

				XmlAttribute CsDependentUpon = ProjectXML.CreateAttribute("DependentUpon");

				XmlAttribute ResxDependentUpon = ProjectXML.CreateAttribute("DependentUpon");

				XmlAttribute CsSubType = ProjectXML.CreateAttribute("SubType");

                AspxRelPath.Value = FolderPath + "\\" + FileName;

				CsRelPath.Value = FolderPath + "\\" + FileName + ".cs";

				ResxRelPath.Value = FolderPath + "\\" + FileName + ".resx";

                AspxBuildAction.Value = AspxBuildAction.Value = "Content";

				CsBuildAction.Value = "Compile";

				ResxBuildAction.Value = "EmbeddedResource";
				
				// The chain nests the .cs under the .asmx and the .resx under the .cs.
				// DependentUpon holds bare file names without a folder.
				CsDependentUpon.Value = FileName;

                ResxDependentUpon.Value = FileName + ".cs";

				CsSubType.Value = "Component";

				AspxNode.Attributes.Append(AspxRelPath);

				CsNode.Attributes.Append(CsRelPath);
				
				ResxNode.Attributes.Append(ResxRelPath);
				
				AspxNode.Attributes.Append(AspxBuildAction);

				CsNode.Attributes.Append(CsBuildAction);

				ResxNode.Attributes.Append(ResxBuildAction);

				CsNode.Attributes.Append(CsDependentUpon);

				ResxNode.Attributes.Append(ResxDependentUpon);

				CsNode.Attributes.Append(CsSubType);

				// The entries are appended at the end of Include, and nothing checks whether they
				// already exist.
				Includes.AppendChild(AspxNode); 

				Includes.AppendChild(CsNode);

				Includes.AppendChild(ResxNode);	
            
				//Make the file non readonly.
				//Made changes to save file even if the VS.NET Solution file is read-only
				File.SetAttributes(ProjectPath, FileAttributes.Normal);

				// Prepare the writer to save the project file
				ProjectFile = new XmlTextWriter(ProjectPath, System.Text.Encoding.UTF8);
				ProjectFile.Formatting = System.Xml.Formatting.Indented;
                    
				// Save the xml into the project file, which was read only til now.
				ProjectXML.Save(ProjectFile);
			}
			catch
			{
				// Every failure, from a missing project file to an unexpected layout, is reduced
				// to this warning. The web service files already written stay in place.
				Util.LogWarning("The files of the WebService will not appear as included in the project of VS.NET\nbut you still will be able to run and use the WebService.\nTo include those files in the project activate Include In Project option of the VS.NET manually.");
			}
			finally
			{
				//When an exception is thrown all the files will be closed.
				if(XMLFile != null) XMLFile.Close();
				// Closes the writer after a successful save as well as after a failure. The
				// WriteState check skips a writer that is already closed.
				if(ProjectFile != null && ProjectFile.WriteState != System.Xml.WriteState.Closed) ProjectFile.Close();
			}
		}
		#endregion Common Methods
	}
}
