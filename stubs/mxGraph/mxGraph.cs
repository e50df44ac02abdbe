// Stand-in for the mxGraph .NET library: a graph model of cells (vertices and edges with their geometry and style),
// and its codec to the mxGraph model XML (mxGraphModel/root/mxCell/mxGeometry) that the client-side script loads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace com.mxgraph
{
    public static class mxConstants
    {
        public const string STYLE_IMAGE = "image";
    }

    public class mxGeometry
    {
        public mxGeometry()
        {
        }

        public mxGeometry(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool Relative { get; set; }
    }

    public class mxCell
    {
        private readonly List<mxCell> children = new List<mxCell>();

        public mxCell()
        {
        }

        public mxCell(object value, mxGeometry geometry, string style)
        {
            Value = value;
            Geometry = geometry;
            Style = style;
        }

        public string Id { get; set; }
        public object Value { get; set; }
        public mxGeometry Geometry { get; set; }
        public string Style { get; set; }
        public bool Vertex { get; set; }
        public bool Edge { get; set; }
        public mxCell Parent { get; set; }
        public mxCell Source { get; set; }
        public mxCell Target { get; set; }

        public IList<mxCell> Children
        {
            get { return children; }
        }
    }

    public class mxGraphModel
    {
        private readonly mxCell root;
        private readonly Dictionary<string, mxCell> cells = new Dictionary<string, mxCell>();
        private int nextId;
        private int updateLevel;

        public mxGraphModel()
        {
            root = new mxCell();
            Add(null, root, 0);
            Add(root, new mxCell(), 0);
        }

        public mxCell Root
        {
            get { return root; }
        }

        public void BeginUpdate()
        {
            updateLevel++;
        }

        /// <summary>
        /// Only the nesting counter changes in this stub. In mxGraph the model raises its change
        /// events when the outermost EndUpdate closes the batch, so nothing here listens for or
        /// reacts to edits.
        /// </summary>
        public void EndUpdate()
        {
            updateLevel--;
        }

        /// <summary>
        /// Adds the cell under the parent at the index; a cell without an id gets the next free number.
        /// </summary>
        public mxCell Add(mxCell parent, mxCell child, int index)
        {
            if (child.Id == null)
            {
                while (cells.ContainsKey(nextId.ToString(CultureInfo.InvariantCulture)))
                    nextId++;
                child.Id = nextId.ToString(CultureInfo.InvariantCulture);
            }
            cells.Add(child.Id, child);
            child.Parent = parent;
            if (parent != null)
                parent.Children.Insert(Math.Min(index, parent.Children.Count), child);
            return child;
        }

        public mxCell GetCell(string id)
        {
            mxCell cell;
            return cells.TryGetValue(id, out cell) ? cell : null;
        }
    }

    public class mxGraph
    {
        private readonly mxGraphModel model;

        public mxGraph() : this(new mxGraphModel())
        {
        }

        public mxGraph(mxGraphModel model)
        {
            this.model = model;
        }

        public mxGraphModel Model
        {
            get { return model; }
        }

        /// <summary>
        /// The first child of the root: the default layer.
        /// </summary>
        public object GetDefaultParent()
        {
            return model.Root.Children[0];
        }

        public object InsertVertex(object parent, string id, object value, double x, double y, double width, double height, string style)
        {
            var cell = new mxCell(value, new mxGeometry(x, y, width, height), style) { Id = id, Vertex = true };
            return AddCell(parent, cell);
        }

        public object InsertEdge(object parent, string id, object value, object source, object target, string style)
        {
            var cell = new mxCell(value, new mxGeometry { Relative = true }, style) { Id = id, Edge = true, Source = (mxCell)source, Target = (mxCell)target };
            return AddCell(parent, cell);
        }

        private object AddCell(object parent, mxCell cell)
        {
            var parentCell = (mxCell)(parent ?? GetDefaultParent());
            model.BeginUpdate();
            try
            {
                return model.Add(parentCell, cell, parentCell.Children.Count);
            }
            finally
            {
                model.EndUpdate();
            }
        }
    }

    /// <summary>
    /// Encodes a graph model as mxGraph model XML: the cells in document order, each naming its parent.
    /// </summary>
    public class mxCodec
    {
        private readonly XmlDocument document;

        public mxCodec() : this(new XmlDocument())
        {
        }

        public mxCodec(XmlDocument document)
        {
            this.document = document;
        }

        public XmlDocument Document
        {
            get { return document; }
        }

        public XmlNode Encode(object obj)
        {
            var model = obj as mxGraphModel;
            if (model == null)
                throw new ArgumentException("Only graph models can be encoded.", "obj");

            var node = document.CreateElement("mxGraphModel");
            var rootNode = document.CreateElement("root");
            node.AppendChild(rootNode);
            EncodeCell(model.Root, rootNode);
            return node;
        }

        private void EncodeCell(mxCell cell, XmlElement rootNode)
        {
            var node = document.CreateElement("mxCell");
            node.SetAttribute("id", cell.Id);
            if (cell.Parent != null)
                node.SetAttribute("parent", cell.Parent.Id);
            if (cell.Value != null)
                node.SetAttribute("value", Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(cell.Style))
                node.SetAttribute("style", cell.Style);
            if (cell.Vertex)
                node.SetAttribute("vertex", "1");
            if (cell.Edge)
                node.SetAttribute("edge", "1");
            if (cell.Source != null)
                node.SetAttribute("source", cell.Source.Id);
            if (cell.Target != null)
                node.SetAttribute("target", cell.Target.Id);
            if (cell.Geometry != null)
            {
                var geometry = document.CreateElement("mxGeometry");
                SetNumber(geometry, "x", cell.Geometry.X);
                SetNumber(geometry, "y", cell.Geometry.Y);
                SetNumber(geometry, "width", cell.Geometry.Width);
                SetNumber(geometry, "height", cell.Geometry.Height);
                if (cell.Geometry.Relative)
                    geometry.SetAttribute("relative", "1");
                geometry.SetAttribute("as", "geometry");
                node.AppendChild(geometry);
            }
            rootNode.AppendChild(node);
            foreach (var child in cell.Children)
                EncodeCell(child, rootNode);
        }

        private static void SetNumber(XmlElement element, string name, double value)
        {
            if (value != 0)
                element.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static class mxUtils
    {
        public static string GetXml(XmlNode node)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (var xml = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    node.WriteTo(xml);
                return writer.ToString();
            }
        }
    }
}
