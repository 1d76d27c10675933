/*
 * Rebuilds tile map chunk meshes. Build walks each non-empty layer's chunk grid and skips clean
 * chunks unless forced. It clears the mesh of each chunk it visits, and calls BuildForChunk for
 * non-empty chunks unless the layer skips mesh generation outside edit mode. BuildForChunk gathers
 * vertices, UVs and colours for every valid tile sprite and groups triangle indices by material.
 * It then writes them into the chunk's mesh as one submesh per used material and hands that mesh
 * to the chunk's MeshFilter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tk2dRuntime.TileMap
{
	public static class RenderMeshBuilder
	{
		/// <summary>
		/// baseY is the chunk's first tile row in the whole map, and its parity decides which rows
		/// get shifted sideways.
		/// </summary>
		public static void BuildForChunk(tk2dTileMap tileMap, SpriteChunk chunk, ColorChunk colorChunk, bool useColor, bool skipPrefabs, int baseX, int baseY)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Color> colors = new List<Color>();
			List<Vector2> uvs = new List<Vector2>();

			int[] spriteIds = chunk.spriteIds;

			Vector3 tileSize = tileMap.data.tileSize;

			int numSprites = tileMap.SpriteCollectionInst.spriteDefinitions.Length;
			Object[] tilePrefabs = tileMap.data.tilePrefabs;
			
			// When colour interpolation is off, this single colour goes on every vertex: the
			// channel's clear colour if colour is wanted, otherwise white.
			Color32 colorToUse = (Color32)((useColor && tileMap.ColorChannel != null) ? tileMap.ColorChannel.clearColor : Color.white);

			// Turning useColor off here also keeps the corner lookups below from indexing a null
			// or empty colour array.
			if (colorChunk == null || colorChunk.colors.Length == 0)
			{
				// colorChunk is empty, which means we will never render a color chunk even if channel has color
				// Set this to false here, for optimal code during rendering
				useColor = false;
			}

			// Figure out iteration order within tile
			int x0, x1, xd, y0, y1, yd;
			// The loops compare with != rather than <, so the end is exclusive and the step may be
			// negative, depending on sortMethod.
			BuilderUtil.GetLoopOrder(tileMap.data.sortMethod, tileMap.partitionSizeX, tileMap.partitionSizeY,
				out x0, out x1, out xd, out y0, out y1, out yd);

			// Iterate through tile positions in chunks
			float dx = 0.0f;
			float dy = 0.0f;
			tileMap.data.GetTileOffset(out dx, out dy);
			
			// this is because triangles in the mesh are specified separately per submesh
			List<int>[] triangleIndices = new List<int>[tileMap.SpriteCollectionInst.materials.Length];
			for (int i = 0; i < triangleIndices.Length; ++i)
				triangleIndices[i] = new List<int>();
			
			// Colours are stored per tile corner, so a row holds partitionSizeX + 1 entries. With
			// a partition of 32, tile (x, y) reads indices y*33+x, y*33+x+1, (y+1)*33+x and
			// (y+1)*33+x+1.
			int colorBaseOffset = tileMap.partitionSizeX + 1;
			
			for (int y = y0; y != y1; y += yd)
			{
				// Even map rows get 0 here and odd rows get dx. On an odd row, the tile's x
				// becomes tileSize.x * (x + dx).
				float rowOffset = ((baseY + y) & 1) * dx;
				for (int x = x0; x != x1; x += xd)
				{
					// Sprite ids are laid out row-major, partitionSizeX per row.
					int spriteId = spriteIds[y * tileMap.partitionSizeX + x];
					Vector3 basePosition = new Vector3(tileSize.x * (x + rowOffset), tileSize.y * y, 0);
					// Ids outside the collection, including negative ones, produce no geometry.
					if (spriteId < 0 || spriteId >= numSprites) {
						continue;
					}
					if (skipPrefabs && tilePrefabs[spriteId]) {
						continue;
					}
					
					// sprite
					tk2dSpriteDefinition def = tileMap.SpriteCollectionInst.spriteDefinitions[spriteId];
					
					// The sprite's own indices start at 0, so they are offset by the vertex count
					// before this sprite.
					int currentVertCount = vertices.Count;
					for (int pi = 0; pi < def.positions.Length; ++pi)
					{
						if (useColor)
						{
							Color c00 = (Color)colorChunk.colors[y * colorBaseOffset + x];
							Color c01 = (Color)colorChunk.colors[y * colorBaseOffset + x + 1];
							Color c10 = (Color)colorChunk.colors[(y + 1) * colorBaseOffset + x];
							Color c11 = (Color)colorChunk.colors[(y + 1) * colorBaseOffset + (x + 1)];
							
							// interpolate
							Vector3 localScaled = def.positions[pi] - def.untrimmedBoundsData[0];
							Vector3 localOffset = localScaled + tileMap.data.tileSize * 0.5f;
							float lx = Mathf.Clamp01(localOffset.x / tileMap.data.tileSize.x);
							float ly = Mathf.Clamp01(localOffset.y / tileMap.data.tileSize.y);
							
							// Bilinear blend: along x on the lower and upper corner pairs, then
							// along y between them.
							Color c = Color.Lerp(Color.Lerp(c00, c01, lx), Color.Lerp(c10, c11, lx), ly);
							
							colors.Add(c);
						}
						else {
							colors.Add((Color)colorToUse);
						}
						
						vertices.Add(basePosition + def.positions[pi]);
						uvs.Add(def.uvs[pi]);
					}
					
					// Triangles are grouped by materialId so that each material can become its own
					// submesh.
					List<int> triangleList = triangleIndices[def.materialId];
					for (int ii = 0; ii < def.indices.Length; ++ii)
						triangleList.Add(currentVertCount + def.indices[ii]);
				}
			}
			
			if (chunk.mesh == null) {
				chunk.mesh = tileMap.GetOrCreateMesh();
			}

			// Vertex data is assigned before any SetTriangles call, since triangle indices must
			// refer to vertices already in the mesh.
			chunk.mesh.vertices = vertices.ToArray();
			chunk.mesh.uv = uvs.ToArray();
			chunk.mesh.colors = colors.ToArray();

			// Only materials that received triangles are kept, in material order. If materials 0
			// and 2 are used, there are two submeshes and material 2 fills slot 1.
			List<Material> activeMaterials = new List<Material>();
			int mi = 0;
			int activeMeshes = 0;
			foreach (List<int> triList in triangleIndices)
			{
				if (triList.Count > 0)
				{
					activeMaterials.Add(tileMap.SpriteCollectionInst.materials[mi]);
					activeMeshes++;
				}
				mi++;
			}

			// We can't have empty buffers for some reason
			if (activeMeshes > 0)
			{
			chunk.mesh.subMeshCount = activeMeshes;
			chunk.gameObject.renderer.materials = activeMaterials.ToArray();
			
			// _mi counts only the non-empty lists, so submesh i lines up with activeMaterials[i].
			int _mi = 0;
			foreach (List<int> triList in triangleIndices)
			{
				if (triList.Count > 0)
				{
					chunk.mesh.SetTriangles(triList.ToArray(), _mi);
					_mi++;
				}
			}
			}

			chunk.mesh.RecalculateBounds();
            if (tileMap.serializeRenderData)
            {
                chunk.mesh.RecalculateNormals(); // generates mesh normals
            }

			// The chunk's gameObject needs a MeshFilter, which then shares the rebuilt mesh.
			MeshFilter meshFilter = chunk.gameObject.GetComponent<MeshFilter>();
			meshFilter.sharedMesh = chunk.mesh;
		}
		
		/// <summary>
		/// editMode decides prefab skipping and whether skipMeshGeneration applies. forceBuild
		/// rebuilds chunks that are not dirty.
		/// </summary>
		public static void Build(tk2dTileMap tileMap, bool editMode, bool forceBuild) {
			bool shouldDestroyPrefabs = !editMode;
			bool updateIfClean = forceBuild;
			
			int numLayers = tileMap.data.NumLayers;
			for (int layerId = 0; layerId < numLayers; ++layerId) {
				Layer layer = tileMap.Layers[layerId];
				if (layer.IsEmpty) {
					continue;
				}
				
				LayerInfo layerInfo = tileMap.data.Layers[layerId];
				// Colour is used only when the channel has data and the layer asks for it.
				bool useColor = !tileMap.ColorChannel.IsEmpty && tileMap.data.Layers[layerId].useColor;
				
				for (int currY = 0; currY < layer.numRows; ++currY) {
					int baseY = currY * layer.divY;
					
					for (int currX = 0; currX < layer.numColumns; ++currX) {
						int baseX = currX * layer.divX;
						
						SpriteChunk currChunk = layer.GetChunk(currX, currY);
						// The same colour chunk coordinates are read for every layer, so one
						// colour channel serves all layers.
						ColorChunk currColorChunk = tileMap.ColorChannel.GetChunk(currX, currY);
						bool currColorChunkDirty = currColorChunk != null && currColorChunk.Dirty;						
						// A chunk is rebuilt when forced, or when its sprite chunk or colour chunk
						// is dirty.
						if (updateIfClean == false && !currColorChunkDirty && !currChunk.Dirty) {
							continue;
						}
						
						// reset mesh
						// this needs to be done even for empty chunks
						// clear render data
						if (currChunk.mesh != null)
							currChunk.mesh.Clear();

						// An empty chunk keeps its cleared mesh and gets no geometry.
						if (currChunk.IsEmpty) {
							continue;
						}
						
						// Do not attempt to build a mesh when the layer should be skipped
						if (editMode || (!editMode && !layerInfo.skipMeshGeneration)) {
							// This condition amounts to editMode or no skipMeshGeneration. In play
							// mode, a skipped layer's chunks keep a cleared mesh.
							BuildForChunk(tileMap, currChunk, currColorChunk, useColor, shouldDestroyPrefabs, baseX, baseY);
						}
						if (currChunk.mesh != null)
						{
							// Every chunk that gets here and has a mesh is passed to TouchMesh,
							// whether it was rebuilt or not.
							tileMap.TouchMesh(currChunk.mesh);
						}
					}
				}
			}
		}
	}
}
